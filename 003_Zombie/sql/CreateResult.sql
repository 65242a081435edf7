-- Fills gemini_backup; Zombie puts in the anonymize flag (1/0), whether only chosen issues are kept
-- (1/0) and their ids (e.g. 7, 8), or '' when none are chosen.
CALL gemini_backup_all(@@@anonymizeData@@@, @@@includeItems@@@, ARRAY[@@@ItemList@@@]::text[]);
GO
