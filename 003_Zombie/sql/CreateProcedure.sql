-- The table the backup lines go to, made empty for each backup: one replayable SQL line per row.
DROP TABLE IF EXISTS gemini_backup;
CREATE TABLE gemini_backup (id serial PRIMARY KEY, data text NOT NULL);
GO
-- Writes one line per row of the table that the filter keeps, in the order of its first column: an
-- INSERT into the table that puts the row back from its JSON, so values of any type replay as they
-- were. With anonymize = 1 the values of changes (a jsonb object over the row) replace the row's own.
CREATE OR REPLACE PROCEDURE gemini_backup_rows(tablename text, filter text, anonymize int, changes text DEFAULT '''{}''')
LANGUAGE plpgsql AS $$
BEGIN
    EXECUTE format('INSERT INTO gemini_backup (data) SELECT format(%L, row_to_json(jsonb_populate_record(NULL::%I, to_jsonb(t) || %s))::text) FROM (SELECT * FROM %I WHERE %s ORDER BY 1) t',
                   format('INSERT INTO %I SELECT * FROM json_populate_record(NULL::%I, %%L);', tablename, tablename),
                   tablename, CASE WHEN anonymize = 1 THEN changes ELSE '''{}''' END, tablename, filter);
END $$;
GO
-- E-mail data (EmailEnquiryData as JSON) with the addresses (...Email) and names (...Name) it holds replaced.
CREATE OR REPLACE FUNCTION gemini_backup_anonymous(data text) RETURNS text
LANGUAGE sql AS $$
    SELECT json_object_agg(key, CASE WHEN json_typeof(value) <> 'string' THEN value
        WHEN key LIKE '%Email' THEN '"someone@example.invalid"' WHEN key LIKE '%Name' THEN '"Someone"' ELSE value END)::text
    FROM json_each(data::json)
$$;
GO
