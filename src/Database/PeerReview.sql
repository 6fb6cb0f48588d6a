-- The PeerReview database for PostgreSQL 15: the tables, and one function for each stored procedure
-- that a repository calls (the SQL Server stand-in in stubs/ runs SELECT * FROM <proc>(<param> => ...)).
-- Every parameter has a default, since a parameter sent without a value is left out of the call.
-- Re-runnable: it drops and rebuilds everything.
DROP SCHEMA IF EXISTS public CASCADE;
CREATE SCHEMA public;
SET search_path = public;

CREATE TABLE UserInfo (
    Id serial PRIMARY KEY,
    Title text,
    FirstName text,
    LastName text,
    MobileNo text,
    Email text CONSTRAINT "UQ_UserInfo_Email" UNIQUE,
    AccademicDegree text,
    Country text
);

CREATE TABLE BasicUserInfo (
    EmailId text PRIMARY KEY,
    Title text,
    FirstName text,
    LastName text,
    MobileNo text,
    AccademicDegree text,
    AlternateEmail text,
    Gender text,
    BirthYear integer,
    CareerStage text,
    PrimaryResearchTopic text,
    OrcidId text,
    ScopusId text,
    WebOfScienceId text,
    GoogleScholerId text
);

-- Logins: UserInfoId stays NULL until the login is linked to a profile.
CREATE TABLE Users (
    Id serial PRIMARY KEY,
    EmailId text NOT NULL UNIQUE,
    UserInfoId integer REFERENCES UserInfo (Id),
    Password text
);

CREATE TABLE LoginEntry (
    Id serial PRIMARY KEY,
    EmailId text NOT NULL,
    LoginTime timestamp NOT NULL DEFAULT now()
);

CREATE TABLE Institution (
    UserInfoId integer PRIMARY KEY,
    DepartmentName text,
    InstitutionName text,
    Address text,
    State text,
    City text,
    Country text,
    PostalCode text,
    IsCheckBox boolean NOT NULL DEFAULT false
);

-- Reviewer preferences
CREATE TABLE Publication (
    UserInfoID integer PRIMARY KEY,
    DOI text,
    Experties text,
    ArticleNo integer,
    RejectedPublisher text,
    RejectedJournal text,
    MeshKeyWord text,
    IsAffiliated boolean,
    ExperienceIn text,
    JournalName text,
    TurnaroundTime text,
    Frequency text,
    Interest text,
    IsSummaryReceive boolean,
    ReviewType text,
    Iscoreviewing boolean,
    IsReward text
);

CREATE TABLE BookReview (
    Id serial PRIMARY KEY,
    UserId integer,
    OrcidId text,
    PublisherName text,
    BooKVolumnTitle text,
    DateReview timestamp,
    ISBN text,
    EditorialOfficeEmail text,
    HandlingEditorName text,
    HandlingEditorEmail text,
    PublicationDOI text
);

CREATE TABLE ManuscriptReview (
    Id serial PRIMARY KEY,
    UserId integer,
    OrcidId text,
    PublisherName text,
    JournalName text,
    DateReview timestamp,
    ManuscriptId text,
    EditorialOfficeEmail text,
    HandlingEditorName text,
    HandlingEditorEmail text,
    PublicationDOI text
);

CREATE TABLE ConferenceReview (
    Id serial PRIMARY KEY,
    UserId integer,
    OrcidId text,
    ConferenceTitle text,
    ConferenceCountry text,
    DateReviewCompleted timestamp,
    PaperTitle text,
    ConferenceWebsite text,
    ManuscriptId text,
    ConferenceOrganizerName text,
    ConferenceOrganizerEmail text
);

-- Works and peer reviews imported from ORCID, and review invitations: filled from outside.
CREATE TABLE OrcidWork (
    Id serial PRIMARY KEY,
    OrcidId text NOT NULL,
    Title text,
    Contributors text,
    Sources text,
    LastModified text,
    AddedDatge text,
    DOI text,
    Typess text,
    Years text
);

CREATE TABLE OrcidReview (
    Id serial PRIMARY KEY,
    OrcidId text NOT NULL,
    ReviewType text,
    Sources text,
    Org text,
    ReviewId text,
    CompletionDate text
);

CREATE TABLE Invitation (
    Id serial PRIMARY KEY,
    JobId text,
    Status text,
    Role text,
    AssignTo text,
    Action text,
    CreatedOn text,
    TAT text
);

-- Users and login

CREATE FUNCTION InsertUserInfo(Title text = NULL, FirstName text = NULL, LastName text = NULL, Mobile text = NULL,
    Email text = NULL, AccademicDegree text = NULL, Country text = NULL)
RETURNS integer LANGUAGE sql AS $$
    INSERT INTO UserInfo (Title, FirstName, LastName, MobileNo, Email, AccademicDegree, Country)
    VALUES ($1, $2, $3, $4, $5, $6, $7)
    RETURNING Id;
$$;

CREATE FUNCTION GetUserInfoDetailsById(EmailId text = NULL)
RETURNS SETOF UserInfo LANGUAGE sql AS $$
    SELECT * FROM UserInfo u WHERE u.Email = $1;
$$;

CREATE FUNCTION spInsertBasicUserInfo(Title text = NULL, FirstName text = NULL, LastName text = NULL,
    MobileNo text = NULL, EmailId text = NULL, AccademicDegree text = NULL, AlternateEmail text = NULL,
    Gender text = NULL, BirthYear integer = NULL, CareerStage text = NULL, PrimaryResearchTopic text = NULL,
    OrcidId text = NULL, ScopusId text = NULL, WebOfScienceId text = NULL, GoogleScholerId text = NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO BasicUserInfo (Title, FirstName, LastName, MobileNo, EmailId, AccademicDegree, AlternateEmail,
        Gender, BirthYear, CareerStage, PrimaryResearchTopic, OrcidId, ScopusId, WebOfScienceId, GoogleScholerId)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15)
    ON CONFLICT (EmailId) DO UPDATE SET Title = EXCLUDED.Title, FirstName = EXCLUDED.FirstName,
        LastName = EXCLUDED.LastName, MobileNo = EXCLUDED.MobileNo, AccademicDegree = EXCLUDED.AccademicDegree,
        AlternateEmail = EXCLUDED.AlternateEmail, Gender = EXCLUDED.Gender, BirthYear = EXCLUDED.BirthYear,
        CareerStage = EXCLUDED.CareerStage, PrimaryResearchTopic = EXCLUDED.PrimaryResearchTopic,
        OrcidId = EXCLUDED.OrcidId, ScopusId = EXCLUDED.ScopusId, WebOfScienceId = EXCLUDED.WebOfScienceId,
        GoogleScholerId = EXCLUDED.GoogleScholerId;
$$;

CREATE FUNCTION spGetBasicUserInfo(EmailId text = NULL)
RETURNS SETOF BasicUserInfo LANGUAGE sql AS $$
    SELECT * FROM BasicUserInfo b WHERE b.EmailId = $1;
$$;

-- Creates a login; NewUserInfoId is its id, or 0 when the email already has one.
CREATE FUNCTION InsertUser(EmailId text = NULL, UserId integer = NULL, Password text = NULL)
RETURNS TABLE (NewUserInfoId integer) LANGUAGE sql AS $$
    WITH added AS (
        INSERT INTO Users (EmailId, UserInfoId, Password) VALUES ($1, $2, $3)
        ON CONFLICT (EmailId) DO NOTHING
        RETURNING Id
    )
    SELECT COALESCE((SELECT Id FROM added), 0);
$$;

CREATE FUNCTION ValidateUserLogin(UserName text = NULL, Password text = NULL)
RETURNS TABLE (Status text) LANGUAGE sql AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM Users l WHERE l.EmailId = $1 AND l.Password = $2)
        THEN 'Success' ELSE 'Failed' END;
$$;

-- StatusCode 1: email and password match a login; 2: the email has a profile but no password yet
-- (its data comes along); 0: anything else.
CREATE FUNCTION spDatavalidation(userName text = NULL, Password text = NULL)
RETURNS TABLE (StatusCode integer, FirstName text, LastName text, Email text, MobileNo text, AccademicDegree text)
LANGUAGE sql AS $$
    SELECT s.Code, u.FirstName, u.LastName, u.Email, u.MobileNo, u.AccademicDegree
    FROM (SELECT CASE
            WHEN EXISTS (SELECT 1 FROM Users l WHERE l.EmailId = $1 AND l.Password = $2) THEN 1
            WHEN EXISTS (SELECT 1 FROM UserInfo i WHERE i.Email = $1)
                AND NOT EXISTS (SELECT 1 FROM Users l WHERE l.EmailId = $1 AND l.Password IS NOT NULL) THEN 2
            ELSE 0 END AS Code) s
    LEFT JOIN UserInfo u ON s.Code = 2 AND u.Email = $1;
$$;

CREATE FUNCTION InsertLoginEntry(EmailId text = NULL, Password text = NULL)
RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Users l WHERE l.EmailId = $1 AND l.Password = $2) THEN
        RAISE EXCEPTION 'Invalid email or password.';
    END IF;
    INSERT INTO LoginEntry (EmailId) VALUES ($1);
END
$$;

-- Sets the password of an email: updates its login, or creates one linked to its profile.
CREATE FUNCTION spUpdatePasswordonMail(EmailId text = NULL, Password text = NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO Users (EmailId, UserInfoId, Password)
    VALUES ($1, (SELECT i.Id FROM UserInfo i WHERE i.Email = $1), $2)
    ON CONFLICT (EmailId) DO UPDATE SET Password = EXCLUDED.Password;
$$;
