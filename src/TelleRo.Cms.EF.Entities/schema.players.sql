-- Players: tables of the players area (PlayersRepository).

CREATE TABLE playerlicense (
  LicenseKey CHAR(36) NOT NULL PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL,
  Id INT NOT NULL DEFAULT 0,
  OwnerClientId CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  LicenseActive TINYINT(1) NOT NULL DEFAULT 0,
  CreateDate BIGINT NULL,
  ExpireDate BIGINT NULL,
  LicenseEmail VARCHAR(255) NULL,
  LicenseName VARCHAR(255) NULL
);

CREATE TABLE license (
  LicenseKey CHAR(36) NOT NULL PRIMARY KEY
);

CREATE TABLE license_pin (
  LicenseKey CHAR(36) NOT NULL PRIMARY KEY,
  Pin INT NOT NULL
);

CREATE TABLE playerlimit (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  LimitsEnabled INT NOT NULL DEFAULT 0,
  DayLimit BIGINT NOT NULL DEFAULT 0,
  WeekLimit BIGINT NOT NULL DEFAULT 0,
  MonthLimit BIGINT NOT NULL DEFAULT 0,
  TimeFrom INT NOT NULL DEFAULT 0,
  TimeTo INT NOT NULL DEFAULT 0,
  DaysOfWeekMask INT NOT NULL DEFAULT 0,
  TrialDays INT NOT NULL DEFAULT 0,
  EndDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE PlayerData (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  StoreNumber INT NULL,
  SubdivisionCode VARCHAR(255) NULL,
  RemoteScheduleControlAllowed TINYINT(1) NOT NULL DEFAULT 0,
  UtcOffsetMinutes INT NOT NULL DEFAULT 0,
  LocalDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  IsPlayerOffline TINYINT(1) NOT NULL DEFAULT 0,
  ReportEmail VARCHAR(255) NULL,
  ReportPlayerOfflineTimeoutMinutes INT NOT NULL DEFAULT 0
);

CREATE TABLE playeraddress (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  Address VARCHAR(255) NULL,
  ContactEmail VARCHAR(255) NULL,
  ContactName VARCHAR(255) NULL,
  ContactPhone VARCHAR(255) NULL,
  PlaceName VARCHAR(255) NULL,
  Room VARCHAR(255) NULL,
  Latitude DOUBLE NULL,
  Longitude DOUBLE NULL
);

CREATE TABLE fm_screen_settings (
  id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  client_id CHAR(36) NOT NULL,
  player_id CHAR(36) NULL,
  zone_code INT NULL,
  data TEXT NULL
);

CREATE TABLE playerproperty (
  PLAYER_ID CHAR(36) NOT NULL,
  PROPERTY_ID INT NOT NULL,
  PropertyValue VARCHAR(255) NULL,
  PRIMARY KEY (PLAYER_ID, PROPERTY_ID)
);

CREATE TABLE lookup_properties (
  PropertyID INT NOT NULL PRIMARY KEY,
  PropertyTitle VARCHAR(255) NULL
);

CREATE TABLE playergroup (
  GroupId VARCHAR(255) NOT NULL PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE currentclientsforplayer (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  ClientID CHAR(36) NOT NULL,
  Name VARCHAR(255) NULL
);

CREATE TABLE PlayerExclusion (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  TagsId BIGINT NOT NULL,
  PlayerId CHAR(36) NOT NULL
);

CREATE TABLE PlayerExclusionMap (
  PlayerExclusionId BIGINT NOT NULL,
  PlayerId CHAR(36) NOT NULL,
  PRIMARY KEY (PlayerExclusionId, PlayerId)
);

CREATE TABLE playerschedule (
  PlayerID CHAR(36) NOT NULL,
  ScheduleID CHAR(36) NOT NULL,
  PlSchedID CHAR(36) NULL,
  ClientID CHAR(36) NULL,
  Name VARCHAR(255) NULL,
  Start TIME NOT NULL DEFAULT '00:00:00',
  End TIME NOT NULL DEFAULT '00:00:00',
  Color VARCHAR(255) NULL,
  `ALL` TINYINT(1) NOT NULL DEFAULT 0,
  Mon TINYINT(1) NOT NULL DEFAULT 0,
  Tue TINYINT(1) NOT NULL DEFAULT 0,
  Wed TINYINT(1) NOT NULL DEFAULT 0,
  Thu TINYINT(1) NOT NULL DEFAULT 0,
  Fri TINYINT(1) NOT NULL DEFAULT 0,
  Sat TINYINT(1) NOT NULL DEFAULT 0,
  Sun TINYINT(1) NOT NULL DEFAULT 0,
  Process TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (PlayerID, ScheduleID)
);

CREATE TABLE playerstatus (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  Status TINYINT(1) NOT NULL DEFAULT 0,
  CopyrightTypeId CHAR(36) NULL,
  DownloadStatus INT NULL,
  DownloadProcessed INT NULL,
  DownloadTotal INT NULL,
  ErrorCount INT NULL
);

CREATE TABLE playersetting (
  playerid CHAR(36) NOT NULL PRIMARY KEY,
  Settings TEXT NULL
);

CREATE TABLE playercurrentplaylist (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  PlaylistId CHAR(36) NOT NULL
);

CREATE TABLE playerhasplaylist (
  PhpId CHAR(36) NOT NULL PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL,
  PlaylistID CHAR(36) NOT NULL
);

CREATE TABLE playerparentlist (
  PhpId CHAR(36) NOT NULL,
  ParentListId CHAR(36) NOT NULL,
  PRIMARY KEY (PhpId, ParentListId)
);

CREATE TABLE playertask (
  taskid CHAR(36) NOT NULL PRIMARY KEY,
  statusid INT NOT NULL DEFAULT 0
);

CREATE TABLE playerfile (
  FileID CHAR(36) NOT NULL PRIMARY KEY,
  LocalStatus INT NOT NULL DEFAULT 0,
  ClientStatus INT NOT NULL DEFAULT 0,
  ServerStatus INT NOT NULL DEFAULT 0
);

CREATE TABLE PcBackofficeSettings (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Login VARCHAR(255) NULL,
  Password VARCHAR(255) NULL,
  Url VARCHAR(255) NULL,
  ClientId CHAR(36) NOT NULL
);

CREATE TABLE PcBackofficeSettingsPlayersMap (
  PlayerId CHAR(36) NOT NULL PRIMARY KEY,
  PcSettingsId BIGINT NOT NULL
);

CREATE TABLE PlayerMultiscreenSettingsEntity (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  MasterPlayerIPAddressStr VARCHAR(255) NULL,
  MultiscreenModeId VARCHAR(255) NULL,
  OwnedByClientId CHAR(36) NOT NULL,
  MinimumAdSequenceDurationMinutes INT NULL,
  MinimumOrbitalAdSequenceDurationMinutes INT NOT NULL DEFAULT 0,
  OfflineAdSequenceEnabled TINYINT(1) NOT NULL DEFAULT 0,
  OfflineAdSequenceMediaName VARCHAR(255) NULL,
  OfflineAdSequenceMediaVideo TINYINT(1) NOT NULL DEFAULT 0,
  OfflineAdSequenceMediaDurationSec INT NOT NULL DEFAULT 0,
  OfflineAdSequenceMediaBackgroundColor VARCHAR(255) NULL,
  OfflineAdSequenceMediaNameSpan INT NOT NULL DEFAULT 0
);

CREATE TABLE PlayerMultiscreenSettingsEntityPlayerEntityMap (
  PlayerId CHAR(36) NOT NULL PRIMARY KEY,
  SettingsId BIGINT NOT NULL
);

CREATE TABLE PlayerMultiscreenMediaExtEntity (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PlayerMultiscreenSettingsID CHAR(36) NOT NULL,
  Enabled TINYINT(1) NOT NULL DEFAULT 0,
  DurationSec INT NOT NULL DEFAULT 0,
  MediaId CHAR(36) NULL
);

CREATE TABLE PlayerMultiscreenLayoutSettingsEntity (
  Uid CHAR(36) NOT NULL PRIMARY KEY,
  SettingsUid CHAR(36) NOT NULL,
  ClientUid CHAR(36) NOT NULL,
  MapUid CHAR(36) NOT NULL,
  CreatedBy VARCHAR(255) NULL,
  CreatedTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Data TEXT NULL,
  Status INT NOT NULL DEFAULT 0,
  UpdatedBy VARCHAR(255) NULL,
  UpdatedTime DATETIME NULL,
  XIP VARCHAR(255) NULL
);

CREATE TABLE PlayerMultiscreenLayoutPlayerMap (
  MapUid CHAR(36) NOT NULL PRIMARY KEY,
  PlayerUid CHAR(36) NOT NULL
);

CREATE TABLE corehistori (
  layout_id INT NOT NULL,
  player_id CHAR(36) NOT NULL,
  changedAt DATETIME NOT NULL
);

CREATE TABLE playlisttask (
  PlaylistTaskID CHAR(36) NOT NULL PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL,
  Time DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Error INT NOT NULL DEFAULT 0,
  UNIQUE KEY (PlayerID)
);

CREATE TABLE specialeventplaylist (
  SpecialeventplaylistId CHAR(36) NOT NULL PRIMARY KEY,
  Name VARCHAR(255) NULL,
  TypeId INT NOT NULL DEFAULT 0,
  Version INT NOT NULL DEFAULT 0
);

CREATE TABLE playerspecialeventplaylist (
  PlayerId CHAR(36) NOT NULL,
  SpecialeventplaylistId CHAR(36) NOT NULL,
  PRIMARY KEY (PlayerId, SpecialeventplaylistId)
);

CREATE TABLE programupdated (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  Time DATETIME NOT NULL
);

CREATE TABLE PlayerScreenSettings (
  PlayerId CHAR(36) NOT NULL PRIMARY KEY,
  DisableScreenOnEmptyPlaylist TINYINT(1) NOT NULL DEFAULT 0,
  ScreenOrientationId BIGINT NOT NULL DEFAULT 0
);

CREATE TABLE PlayerScreenOrientation (
  Id BIGINT NOT NULL PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE PlayerMultiscreenMode (
  Id VARCHAR(255) NOT NULL PRIMARY KEY
);

CREATE TABLE point (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  PointTypeID CHAR(36) NULL,
  Name VARCHAR(255) NULL,
  Number VARCHAR(255) NULL,
  ParentId CHAR(36) NULL
);

CREATE TABLE pointtype (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  ControlType VARCHAR(255) NULL
);

CREATE TABLE playerlicensemap (
  LicenseID INT NOT NULL PRIMARY KEY,
  MacAddressId INT NOT NULL,
  SerialId INT NOT NULL
);

CREATE TABLE playermacaddress (
  MacAddressId INT NOT NULL PRIMARY KEY,
  MacAddress VARCHAR(255) NULL
);

CREATE TABLE playerserialnumber (
  SerialId INT NOT NULL PRIMARY KEY,
  SerialNumber VARCHAR(255) NULL
);

CREATE TABLE Account (
  Account VARCHAR(255) NOT NULL PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE Zone (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  AssignedTo CHAR(36) NOT NULL,
  Type INT NOT NULL DEFAULT 0
);

CREATE TABLE Property (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  Status INT NOT NULL DEFAULT 0,
  StartDate DATETIME NULL,
  EndDate DATETIME NULL,
  Location VARCHAR(255) NULL,
  PlaylistId CHAR(36) NOT NULL
);

CREATE TABLE AttributeValue (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  PropertyId CHAR(36) NOT NULL,
  AttributeId CHAR(36) NULL,
  Location VARCHAR(255) NULL,
  Priority INT NOT NULL DEFAULT 0,
  LastModified DATETIME NOT NULL
);

CREATE TABLE PlayerAttribute (
  Id CHAR(36) NOT NULL PRIMARY KEY,
  PlayerId CHAR(36) NOT NULL
);

CREATE TABLE Playlist (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL
);

CREATE TABLE AssignedBundle (
  PlaylistID CHAR(36) NOT NULL,
  BundleID CHAR(36) NOT NULL,
  PRIMARY KEY (PlaylistID, BundleID)
);

CREATE TABLE autogreeting (
  ID CHAR(36) NOT NULL PRIMARY KEY
);

CREATE TABLE playergooglecategory (
  Id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL
);

CREATE TABLE company (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  CompanionFactor INT NOT NULL DEFAULT 0,
  CompanionSpeed INT NOT NULL DEFAULT 0
);

CREATE TABLE playermsadsettings (
  MultiscreenSettingsID CHAR(36) NOT NULL PRIMARY KEY,
  InfoBarBackgroundColor VARCHAR(255) NULL,
  MultiscreenSpan INT NOT NULL DEFAULT 0
);

CREATE TABLE playerconfiguration (
  PlayerID CHAR(36) NOT NULL PRIMARY KEY,
  InforBarCss TEXT NULL
);

CREATE TABLE configuration (
  ID CHAR(36) NOT NULL PRIMARY KEY,
  InfoBarCss TEXT NULL
);
