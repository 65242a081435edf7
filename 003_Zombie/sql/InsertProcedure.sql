-- Backs up the host's tables in an order that replays (a row's references come before it).
-- anonymize = 1 replaces the users' names and e-mail addresses; includeitems = 1 keeps only the
-- issues whose ids are in items, and their comments.
CREATE OR REPLACE PROCEDURE gemini_backup_all(anonymize int, includeitems int, items text[])
LANGUAGE plpgsql AS $$
DECLARE
    issuefilter text := CASE WHEN includeitems = 1 THEN format('issueid::text = ANY (%L::text[])', items) ELSE 'true' END;
BEGIN
    CALL gemini_backup_rows('gemini_projects', 'SELECT * FROM gemini_projects ORDER BY projectid');
    CALL gemini_backup_rows('gemini_users', CASE WHEN anonymize = 1
        THEN 'SELECT userid, ''user'' || userid AS username, ''User'' AS firstname, userid::text AS surname, ''user'' || userid || ''@example.invalid'' AS emailaddress FROM gemini_users ORDER BY userid'
        ELSE 'SELECT * FROM gemini_users ORDER BY userid' END);
    CALL gemini_backup_rows('gemini_issues', 'SELECT * FROM gemini_issues WHERE ' || issuefilter || ' ORDER BY issueid');
    CALL gemini_backup_rows('gemini_issuecomments', CASE WHEN anonymize = 1
        THEN 'SELECT commentid, userid, issueid, projectid, comment, ''user'' || userid AS username, isclosing, visibility, created, originatortype, originatordata FROM gemini_issuecomments WHERE ' || issuefilter || ' ORDER BY commentid'
        ELSE 'SELECT * FROM gemini_issuecomments WHERE ' || issuefilter || ' ORDER BY commentid' END);
END $$;
GO
