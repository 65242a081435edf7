-- The table the backup lines go to, made empty for each backup: one replayable SQL line per row.
DROP TABLE IF EXISTS gemini_backup;
CREATE TABLE gemini_backup (id serial PRIMARY KEY, data text NOT NULL);
GO
-- Writes one line per row that the query returns: an INSERT into the table that puts the row back
-- from its JSON, so values of any type replay as they were. Lines go in the query's order.
CREATE OR REPLACE PROCEDURE gemini_backup_rows(tablename text, query text)
LANGUAGE plpgsql AS $$
BEGIN
    EXECUTE format('INSERT INTO gemini_backup (data) SELECT format(%L, row_to_json(t)::text) FROM (%s) t',
                   format('INSERT INTO %I SELECT * FROM json_populate_record(NULL::%I, %%L);', tablename, tablename), query);
END $$;
GO
