-- The sync log's tables (HHCSYNCLOG.sqlite), made when the file is new.
-- Deleting a database, user, contact, activity or opportunity deletes what was logged under it.

CREATE TABLE Databases (
    dbid INTEGER PRIMARY KEY,
    dbName TEXT NOT NULL
);

CREATE TABLE Users (
    uid INTEGER PRIMARY KEY,
    dbid INTEGER NOT NULL,
    userGUID TEXT NOT NULL,
    hhcusername TEXT,
    NSync INTEGER NOT NULL DEFAULT 0,
    ContactReceived INTEGER NOT NULL DEFAULT 0,
    ContactSent INTEGER NOT NULL DEFAULT 0,
    ActivityReceived INTEGER NOT NULL DEFAULT 0,
    ActivitySent INTEGER NOT NULL DEFAULT 0,
    NHReceived INTEGER NOT NULL DEFAULT 0,
    NHSent INTEGER NOT NULL DEFAULT 0,
    OpportunityReceived INTEGER NOT NULL DEFAULT 0,
    OpportunitySent INTEGER NOT NULL DEFAULT 0,
    SecondaryContactReceived INTEGER NOT NULL DEFAULT 0,
    SecondaryContactSent INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Contacts (
    cid INTEGER PRIMARY KEY,
    uid INTEGER NOT NULL,
    contactGUID TEXT NOT NULL
);

CREATE TABLE Activities (
    aid INTEGER PRIMARY KEY,
    cid INTEGER NOT NULL,
    activityGUID TEXT NOT NULL,
    isCleared TEXT NOT NULL DEFAULT '0'
);

CREATE TABLE Exceptions (
    aid INTEGER NOT NULL,
    exceptionDate DATETIME NOT NULL
);

CREATE TABLE NHistories (
    nhid INTEGER PRIMARY KEY,
    cid INTEGER NOT NULL,
    nhistoryGUID TEXT NOT NULL
);

CREATE TABLE SalesOpportunities (
    soid INTEGER PRIMARY KEY,
    cid INTEGER NOT NULL,
    salesOppGUID TEXT NOT NULL
);

CREATE TABLE OpportunityProducts (
    opid INTEGER PRIMARY KEY,
    soid INTEGER NOT NULL,
    oppProductGUID TEXT NOT NULL
);

CREATE TABLE SecondaryContact (
    scid INTEGER PRIMARY KEY,
    cid INTEGER NOT NULL,
    secondaryContactGUID TEXT NOT NULL
);

CREATE TRIGGER DatabasesDeleted AFTER DELETE ON Databases
BEGIN
    DELETE FROM Users WHERE dbid = OLD.dbid;
END;

CREATE TRIGGER UsersDeleted AFTER DELETE ON Users
BEGIN
    DELETE FROM Contacts WHERE uid = OLD.uid;
END;

CREATE TRIGGER ContactsDeleted AFTER DELETE ON Contacts
BEGIN
    DELETE FROM Activities WHERE cid = OLD.cid;
    DELETE FROM NHistories WHERE cid = OLD.cid;
    DELETE FROM SalesOpportunities WHERE cid = OLD.cid;
    DELETE FROM SecondaryContact WHERE cid = OLD.cid;
END;

CREATE TRIGGER ActivitiesDeleted AFTER DELETE ON Activities
BEGIN
    DELETE FROM Exceptions WHERE aid = OLD.aid;
END;

CREATE TRIGGER SalesOpportunitiesDeleted AFTER DELETE ON SalesOpportunities
BEGIN
    DELETE FROM OpportunityProducts WHERE soid = OLD.soid;
END;
