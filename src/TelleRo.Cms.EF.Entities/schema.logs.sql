-- Event log, play log, visitor statistics, remote control, traffic counters (issue 12).

CREATE TABLE coreeventsource (
  SourceID INT NOT NULL PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE coreeventlog (
  EventID CHAR(36) NOT NULL PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL,
  SourceID INT NOT NULL,
  Log INT NOT NULL,
  Level INT NOT NULL,
  Code INT NULL,
  Data TEXT NULL,
  Exception TEXT NULL,
  LoggedUtc BIGINT NULL
);

CREATE TABLE coreplaylog (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL,
  BundleID CHAR(36) NOT NULL,
  URN VARCHAR(255) NULL,
  Played BIGINT NULL,
  UNIQUE KEY UX_coreplaylog (PlayerID, BundleID, URN, Played)
);

CREATE TABLE remote_ctrl_log (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PlayerId CHAR(36) NOT NULL,
  Code INT NOT NULL,
  Data TEXT NULL,
  Level INT NOT NULL,
  SourceId INT NOT NULL,
  LoggedUtc DATETIME NOT NULL
);

CREATE TABLE RemoteCtrlSettings (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  PlayerId CHAR(36) NOT NULL,
  CheckDelay BIGINT NOT NULL,
  DownloadStart TIME NOT NULL,
  DownloadEnd TIME NOT NULL,
  UpdateStart TIME NOT NULL,
  UpdateEnd TIME NOT NULL,
  ReleaseType VARCHAR(255) NULL
);

CREATE TABLE visitor_statistics (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PlayerId CHAR(36) NOT NULL,
  TimeFrom BIGINT NOT NULL,
  TimeTo BIGINT NOT NULL,
  Age INT NOT NULL,
  Gender TINYINT(1) NOT NULL
);

CREATE TABLE PlayerTrafficCounterEntity (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PlayerId CHAR(36) NOT NULL,
  TimeFrom BIGINT NOT NULL,
  TimeTo BIGINT NOT NULL,
  Count INT NOT NULL
);
