-- TelleRo CMS schema for MariaDB 10.11 (loaded by scripts/db.sh).
-- One table per entity of TelleRo.Cms.EF.Entities (table name = class name unless [Table] says otherwise)
-- and per table that raw SQL names.

CREATE TABLE players (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  ClientID CHAR(36) NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE playlistext (
  PlaylistID CHAR(36) NOT NULL PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL,
  BundleID CHAR(36) NOT NULL,
  Start BIGINT NULL,
  End BIGINT NULL,
  StartTimeS INT NOT NULL DEFAULT 0,
  EndTimeS INT NOT NULL DEFAULT 0,
  Percent INT NOT NULL DEFAULT 0,
  Shuffle TINYINT(1) NOT NULL DEFAULT 0,
  WeekDays INT NOT NULL DEFAULT 0
);

CREATE TABLE copyright_type_groups (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  Title VARCHAR(255) NULL,
  `Order` INT NOT NULL DEFAULT 0
);

CREATE TABLE ScheduleTemplates (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL,
  OwnedByClientId CHAR(36) NOT NULL,
  CopyrightTypeId CHAR(36) NULL,
  CreatedByUserId CHAR(36) NOT NULL,
  CreatedAtUtc DATETIME NOT NULL,
  UpdatedAtUtc DATETIME NOT NULL
);

CREATE TABLE PlaylistSchedules (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ForPlaylistId CHAR(36) NOT NULL,
  OwnedByClientId CHAR(36) NOT NULL,
  DateStart DATETIME NOT NULL,
  DateEnd DATETIME NOT NULL,
  TimeStart TIME NOT NULL,
  TimeEnd TIME NOT NULL,
  Percent INT NOT NULL DEFAULT 0,
  Shuffle TINYINT(1) NOT NULL DEFAULT 0,
  WeekDaysStr VARCHAR(255) NULL
);

CREATE TABLE ScheduleTemplateMaps (
  ScheduleTemplateId BIGINT NOT NULL,
  PlaylistScheduleId BIGINT NOT NULL,
  PRIMARY KEY (ScheduleTemplateId, PlaylistScheduleId)
);

CREATE TABLE PlayerDistributives (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL,
  PlatformId BIGINT NOT NULL,
  OsVersion VARCHAR(255) NULL,
  PlayerVersion VARCHAR(255) NULL,
  PlayerDistributiveFileName VARCHAR(255) NULL,
  UserManualFileName VARCHAR(255) NULL,
  SHA1CheckSum VARCHAR(255) NULL,
  ReleasedDateUtc DATETIME NOT NULL,
  UpdatedAt DATETIME NOT NULL,
  UserId CHAR(36) NOT NULL,
  Archived TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE PlayerDistributivePlatforms (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE Bundles (
  BundleID CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(255) NULL,
  ClientId CHAR(36) NOT NULL,
  IsReel TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE Reels (
  ReelRecordID CHAR(36) NOT NULL PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL,
  BundleID CHAR(36) NOT NULL
);

CREATE TABLE CoreDesigns (
  DesignID CHAR(36) NOT NULL PRIMARY KEY,
  BundleID CHAR(36) NOT NULL,
  URN VARCHAR(255) NULL
);

CREATE TABLE Client (
  ClientId CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(255) NULL,
  Disabled TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE UserAccount (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ClientId CHAR(36) NOT NULL,
  HomeGroupId CHAR(36) NULL,
  AdvertHomeFolderId INT NULL,
  Login VARCHAR(255) NULL,
  Password VARCHAR(255) NULL,
  AccessLevel INT NOT NULL DEFAULT 0,
  DisplayName VARCHAR(255) NULL,
  Email VARCHAR(255) NULL
);

CREATE TABLE AllowedCopyright (
  ClientId CHAR(36) NOT NULL,
  CopyrighGroupID CHAR(36) NOT NULL,
  PRIMARY KEY (ClientId, CopyrighGroupID)
);

CREATE TABLE pointstree (
  PointsTreeID CHAR(36) NOT NULL PRIMARY KEY,
  ParentID CHAR(36) NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE ReelPlaylistFolder (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ClientId CHAR(36) NOT NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE security_objects (
  ObjectId CHAR(36) NOT NULL PRIMARY KEY,
  DisplayName VARCHAR(255) NULL
);

CREATE TABLE security_user_permissions (
  UserId CHAR(36) NOT NULL,
  ObjectId CHAR(36) NOT NULL,
  Permission INT NULL,
  PRIMARY KEY (UserId, ObjectId)
);

CREATE TABLE Tags (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ClientId CHAR(36) NOT NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE PlayerTagMaps (
  PlayerId CHAR(36) NOT NULL,
  TagId BIGINT NOT NULL,
  PRIMARY KEY (PlayerId, TagId)
);

CREATE TABLE PlaylistTagMaps (
  PlaylistId CHAR(36) NOT NULL,
  TagId BIGINT NOT NULL,
  PRIMARY KEY (PlaylistId, TagId)
);
