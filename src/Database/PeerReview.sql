-- The PeerReview database for PostgreSQL 15: the tables, and one function for each stored procedure
-- that a repository calls (the SQL Server stand-in in stubs/ runs SELECT * FROM <proc>(<param> => ...)).
-- Every parameter has a default, since a parameter sent without a value is left out of the call.
-- Re-runnable: it drops and rebuilds everything.
SET client_min_messages = warning;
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

-- Institution

CREATE FUNCTION spInsertInstitutional(UserInfoId integer = NULL, DepartmentName text = NULL,
    InstitutionName text = NULL, Address text = NULL, State text = NULL, City text = NULL, Country text = NULL,
    PostalCode text = NULL, IsCheckBox boolean = false)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO Institution (UserInfoId, DepartmentName, InstitutionName, Address, State, City, Country,
        PostalCode, IsCheckBox)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9)
    ON CONFLICT (UserInfoId) DO UPDATE SET DepartmentName = EXCLUDED.DepartmentName,
        InstitutionName = EXCLUDED.InstitutionName, Address = EXCLUDED.Address, State = EXCLUDED.State,
        City = EXCLUDED.City, Country = EXCLUDED.Country, PostalCode = EXCLUDED.PostalCode,
        IsCheckBox = EXCLUDED.IsCheckBox;
$$;

CREATE FUNCTION spGetInstitutional(Id integer = NULL)
RETURNS SETOF Institution LANGUAGE sql AS $$
    SELECT * FROM Institution i WHERE i.UserInfoId = $1;
$$;

CREATE FUNCTION spIsInstitutionCheck(UserInfo integer = NULL, Status boolean = NULL)
RETURNS void LANGUAGE sql AS $$
    UPDATE Institution SET IsCheckBox = $2 WHERE UserInfoId = $1;
$$;

CREATE FUNCTION spGetInstitutionalCheckbox(Userinfo integer = NULL)
RETURNS SETOF Institution LANGUAGE sql AS $$
    SELECT * FROM Institution i WHERE i.UserInfoId = $1;
$$;

-- Reviewer preferences

CREATE FUNCTION spInsertPublicationData(UserInfoID integer = NULL, DOI text = NULL, Experties text = NULL,
    ArticleNo integer = NULL, RejectedPublisher text = NULL, RejectedJournal text = NULL, MeshKeyWord text = NULL,
    IsAffiliated boolean = NULL, ExperienceIn text = NULL, JournalName text = NULL, TurnaroundTime text = NULL,
    Frequency text = NULL, Interest text = NULL, IsSummaryReceive boolean = NULL, ReviewType text = NULL,
    Iscoreviewing boolean = NULL, IsReward text = NULL)
RETURNS void LANGUAGE sql AS $$
    INSERT INTO Publication (UserInfoID, DOI, Experties, ArticleNo, RejectedPublisher, RejectedJournal,
        MeshKeyWord, IsAffiliated, ExperienceIn, JournalName, TurnaroundTime, Frequency, Interest,
        IsSummaryReceive, ReviewType, Iscoreviewing, IsReward)
    VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12, $13, $14, $15, $16, $17)
    ON CONFLICT (UserInfoID) DO UPDATE SET DOI = EXCLUDED.DOI, Experties = EXCLUDED.Experties,
        ArticleNo = EXCLUDED.ArticleNo, RejectedPublisher = EXCLUDED.RejectedPublisher,
        RejectedJournal = EXCLUDED.RejectedJournal, MeshKeyWord = EXCLUDED.MeshKeyWord,
        IsAffiliated = EXCLUDED.IsAffiliated, ExperienceIn = EXCLUDED.ExperienceIn,
        JournalName = EXCLUDED.JournalName, TurnaroundTime = EXCLUDED.TurnaroundTime,
        Frequency = EXCLUDED.Frequency, Interest = EXCLUDED.Interest,
        IsSummaryReceive = EXCLUDED.IsSummaryReceive, ReviewType = EXCLUDED.ReviewType,
        Iscoreviewing = EXCLUDED.Iscoreviewing, IsReward = EXCLUDED.IsReward;
$$;

CREATE FUNCTION spGetPublication(Id integer = NULL)
RETURNS SETOF Publication LANGUAGE sql AS $$
    SELECT * FROM Publication p WHERE p.UserInfoID = $1;
$$;

-- Reviews done. Dates arrive as text; Id 0 inserts, another Id updates that row.

CREATE FUNCTION spInsertBookReview(Id integer = 0, UserId integer = NULL, OrcidId text = NULL,
    PublisherName text = NULL, BooKVolumnTitle text = NULL, DateReview text = NULL, ISBN text = NULL,
    EditorialOfficeEmail text = NULL, HandlingEditorName text = NULL, HandlingEditorEmail text = NULL,
    PublicationDOI text = NULL)
RETURNS void LANGUAGE sql SET datestyle = 'ISO, MDY' AS $$
    UPDATE BookReview SET UserId = $2, OrcidId = $3, PublisherName = $4, BooKVolumnTitle = $5,
        DateReview = $6::timestamp, ISBN = $7, EditorialOfficeEmail = $8, HandlingEditorName = $9,
        HandlingEditorEmail = $10, PublicationDOI = $11
    WHERE Id = $1 AND $1 <> 0;
    INSERT INTO BookReview (UserId, OrcidId, PublisherName, BooKVolumnTitle, DateReview, ISBN,
        EditorialOfficeEmail, HandlingEditorName, HandlingEditorEmail, PublicationDOI)
    SELECT $2, $3, $4, $5, $6::timestamp, $7, $8, $9, $10, $11 WHERE $1 = 0;
$$;

-- entri: 'Duplicate' when another manuscript review of the user has the same ManuscriptId, else
-- 'Updated' or 'Inserted'.
CREATE FUNCTION spInsertManuscript(Id integer = 0, UserId integer = NULL, OrcidId text = NULL,
    PublisherName text = NULL, JournalName text = NULL, DateReview text = NULL, ManuscriptId text = NULL,
    EditorialOfficeEmail text = NULL, HandlingEditorName text = NULL, HandlingEditorEmail text = NULL,
    PublicationDOI text = NULL)
RETURNS TABLE (entri text) LANGUAGE plpgsql SET datestyle = 'ISO, MDY' AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM ManuscriptReview m WHERE m.UserId = $2 AND m.ManuscriptId = $7 AND m.Id <> $1) THEN
        RETURN QUERY SELECT 'Duplicate';
    ELSIF $1 = 0 THEN
        INSERT INTO ManuscriptReview (UserId, OrcidId, PublisherName, JournalName, DateReview, ManuscriptId,
            EditorialOfficeEmail, HandlingEditorName, HandlingEditorEmail, PublicationDOI)
        VALUES ($2, $3, $4, $5, $6::timestamp, $7, $8, $9, $10, $11);
        RETURN QUERY SELECT 'Inserted';
    ELSE
        UPDATE ManuscriptReview m SET UserId = $2, OrcidId = $3, PublisherName = $4, JournalName = $5,
            DateReview = $6::timestamp, ManuscriptId = $7, EditorialOfficeEmail = $8, HandlingEditorName = $9,
            HandlingEditorEmail = $10, PublicationDOI = $11
        WHERE m.Id = $1;
        RETURN QUERY SELECT 'Updated';
    END IF;
END
$$;

CREATE FUNCTION spInsertConferenceReview(Id integer = 0, UserId integer = NULL, OrcidId text = NULL,
    ConferenceTitle text = NULL, ConferenceCountry text = NULL, DateReviewCompleted text = NULL,
    PaperTitle text = NULL, ConferenceWebsite text = NULL, ManuscriptId text = NULL,
    ConferenceOrganizerName text = NULL, ConferenceOrganizerEmail text = NULL)
RETURNS void LANGUAGE sql SET datestyle = 'ISO, MDY' AS $$
    UPDATE ConferenceReview SET UserId = $2, OrcidId = $3, ConferenceTitle = $4, ConferenceCountry = $5,
        DateReviewCompleted = $6::timestamp, PaperTitle = $7, ConferenceWebsite = $8, ManuscriptId = $9,
        ConferenceOrganizerName = $10, ConferenceOrganizerEmail = $11
    WHERE Id = $1 AND $1 <> 0;
    INSERT INTO ConferenceReview (UserId, OrcidId, ConferenceTitle, ConferenceCountry, DateReviewCompleted,
        PaperTitle, ConferenceWebsite, ManuscriptId, ConferenceOrganizerName, ConferenceOrganizerEmail)
    SELECT $2, $3, $4, $5, $6::timestamp, $7, $8, $9, $10, $11 WHERE $1 = 0;
$$;

CREATE FUNCTION spGetBookReview(UserId integer = NULL)
RETURNS SETOF BookReview LANGUAGE sql AS $$
    SELECT * FROM BookReview b WHERE b.UserId = $1 ORDER BY b.Id;
$$;

CREATE FUNCTION spGetManuscript(UserId integer = NULL)
RETURNS SETOF ManuscriptReview LANGUAGE sql AS $$
    SELECT * FROM ManuscriptReview m WHERE m.UserId = $1 ORDER BY m.Id;
$$;

CREATE FUNCTION spGetConferenceReview(UserId integer = NULL)
RETURNS SETOF ConferenceReview LANGUAGE sql AS $$
    SELECT * FROM ConferenceReview c WHERE c.UserId = $1 ORDER BY c.Id;
$$;

CREATE FUNCTION spDeleteManualScriptReview(JournalName text = NULL)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM ManuscriptReview WHERE JournalName = $1;
$$;

CREATE FUNCTION spDeleteConfrence(ManualScriptId text = NULL, ConferenceTitle text = NULL)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM ConferenceReview WHERE ManuscriptId = $1 AND ConferenceTitle = $2;
$$;

CREATE FUNCTION spDeleteBookReview(BooKVolumnTitle text = NULL)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM BookReview WHERE BooKVolumnTitle = $1;
$$;

-- From ORCID, by the type of work

CREATE FUNCTION spGetWorks(OrcidId text = NULL)
RETURNS SETOF OrcidWork LANGUAGE sql AS $$
    SELECT * FROM OrcidWork w WHERE w.OrcidId = $1 AND w.Typess = 'journal-article' ORDER BY w.Id;
$$;

CREATE FUNCTION spGetBooks(OrcidId text = NULL)
RETURNS SETOF OrcidWork LANGUAGE sql AS $$
    SELECT * FROM OrcidWork w WHERE w.OrcidId = $1 AND w.Typess IN ('book', 'book-chapter') ORDER BY w.Id;
$$;

CREATE FUNCTION spGetConference(OrcidId text = NULL)
RETURNS SETOF OrcidWork LANGUAGE sql AS $$
    SELECT * FROM OrcidWork w WHERE w.OrcidId = $1 AND w.Typess = 'conference-paper' ORDER BY w.Id;
$$;

CREATE FUNCTION spGetReview(OrcidId text = NULL)
RETURNS SETOF OrcidReview LANGUAGE sql AS $$
    SELECT * FROM OrcidReview r WHERE r.OrcidId = $1 ORDER BY r.Id;
$$;

-- Assignments: a NULL filter matches all.

CREATE FUNCTION GetInvitationDataOnStatusorJobId(JobId text = NULL, Status text = NULL)
RETURNS SETOF Invitation LANGUAGE sql AS $$
    SELECT * FROM Invitation v WHERE ($1 IS NULL OR v.JobId = $1) AND ($2 IS NULL OR v.Status = $2) ORDER BY v.Id;
$$;
