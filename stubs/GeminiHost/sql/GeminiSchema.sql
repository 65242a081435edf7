-- Stands in for the Gemini host's database: the host's tables the apps read and write, plainest form.
-- The stand-in's users live in its user store; gemini_users holds the copies the apps' SQL reads,
-- so issues and comments do not reference it.
CREATE TABLE IF NOT EXISTS gemini_projects (
    projectid int PRIMARY KEY,
    projectcode text NOT NULL,
    projectname text NOT NULL
);

CREATE TABLE IF NOT EXISTS gemini_users (
    userid int PRIMARY KEY,
    username text NOT NULL,
    firstname text,
    surname text,
    emailaddress text
);

CREATE TABLE IF NOT EXISTS gemini_issues (
    issueid int PRIMARY KEY,
    projectid int NOT NULL REFERENCES gemini_projects (projectid),
    title text NOT NULL,
    description text,
    reportedby int,
    created timestamp NOT NULL DEFAULT now(),
    revised timestamp NOT NULL DEFAULT now(),
    closed timestamp,
    typeid int,
    statusid int,
    mailboxid int,
    fixedinversionid int,
    originatortype int,
    originatordata text
);

CREATE TABLE IF NOT EXISTS gemini_issuecomments (
    commentid serial PRIMARY KEY,
    userid int,
    issueid int NOT NULL REFERENCES gemini_issues (issueid),
    projectid int NOT NULL REFERENCES gemini_projects (projectid),
    comment text,
    -- The name shown with the comment.
    username text,
    isclosing boolean NOT NULL DEFAULT false,
    visibility int NOT NULL DEFAULT 1,
    created timestamp NOT NULL DEFAULT now(),
    originatortype int,
    originatordata text
);

CREATE TABLE IF NOT EXISTS gemini_issueattachments (
    fileid serial PRIMARY KEY,
    projectid int NOT NULL,
    issueid int NOT NULL,
    commentid int,
    contenttype text,
    contentlength int,
    thefilename text,
    filecontent bytea,
    created timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS gemini_issueaudit (
    auditid serial PRIMARY KEY,
    issueid int NOT NULL,
    projectid int NOT NULL,
    userid int,
    username text,
    attributechanged int,
    fieldchanged text,
    iscustom boolean NOT NULL DEFAULT false,
    valuebefore text,
    valueafter text,
    idbefore int,
    idafter int,
    created timestamp NOT NULL DEFAULT now()
);

-- Breeze's e-mails that came in, by the issue (and comment) they went to.
CREATE TABLE IF NOT EXISTS breeze_enquiry (
    enquiryid serial PRIMARY KEY,
    queueid int,
    issueid int,
    projectid int,
    issuekey text,
    issuecommentid int,
    alerttemplateid int,
    enquirysource int,
    enquirydata text,
    rawenquiry text,
    rawid text,
    cancontact boolean NOT NULL DEFAULT true,
    acknowledged boolean NOT NULL DEFAULT false,
    received timestamp,
    created timestamp NOT NULL DEFAULT now()
);
