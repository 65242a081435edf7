-- Backs up each of the host's tables in an order that replays (a row's references come before it).
-- includeitems = 1 keeps only the issues whose ids are in items, and in each table with an issue id
-- their rows. anonymize = 1 replaces every person's name and e-mail address: the users', the names
-- kept with comments and changes, the senders and recipients in the originator data of issues and
-- comments and in Breeze's enquiries; the raw e-mail of an enquiry is left out.
CREATE OR REPLACE PROCEDURE gemini_backup_all(anonymize int, includeitems int, items text[])
LANGUAGE plpgsql AS $$
DECLARE
    issuefilter text := CASE WHEN includeitems = 1 THEN format('issueid::text = ANY (%L::text[])', items) ELSE 'true' END;
BEGIN
    CALL gemini_backup_rows('gemini_projects', 'true', anonymize);
    CALL gemini_backup_rows('gemini_users', 'true', anonymize,
        'jsonb_build_object(''username'', ''user'' || userid, ''firstname'', ''User'', ''surname'', userid::text, ''emailaddress'', ''user'' || userid || ''@example.invalid'')');
    CALL gemini_backup_rows('gemini_issues', issuefilter, anonymize,
        'jsonb_build_object(''originatordata'', CASE WHEN originatordata LIKE ''%@%'' THEN ''Someone|someone@example.invalid'' ELSE originatordata END)');
    CALL gemini_backup_rows('gemini_issuecomments', issuefilter, anonymize,
        'jsonb_build_object(''username'', ''user'' || userid, ''originatordata'', gemini_backup_anonymous(originatordata))');
    CALL gemini_backup_rows('gemini_issueattachments', issuefilter, anonymize);
    CALL gemini_backup_rows('gemini_issueaudit', issuefilter, anonymize, 'jsonb_build_object(''username'', ''user'' || userid)');
    CALL gemini_backup_rows('breeze_enquiry', issuefilter, anonymize,
        'jsonb_build_object(''enquirydata'', gemini_backup_anonymous(enquirydata), ''rawenquiry'', NULL)');
END $$;
GO
