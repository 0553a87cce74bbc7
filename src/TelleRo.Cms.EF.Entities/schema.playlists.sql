-- Playlists (bundles, categories) and reels: tables of the playlists and reels areas.

CREATE TABLE PlaylistCategoryGenre (
  GenreId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL,
  CoverFileName VARCHAR(255) NULL
);

CREATE TABLE PlaylistCategoryMood (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL,
  CoverFileName VARCHAR(255) NULL
);

CREATE TABLE PlaylistCategoryBuisnessType (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL,
  CoverFileName VARCHAR(255) NULL
);

CREATE TABLE PlaylistCategoriesGenrePlaylistMap (
  PlaylistId CHAR(36) NOT NULL,
  GenreId INT NOT NULL,
  PRIMARY KEY (PlaylistId, GenreId)
);

CREATE TABLE PlaylistCategoriesMoodPlaylistMap (
  PlaylistId CHAR(36) NOT NULL,
  MoodId INT NOT NULL,
  PRIMARY KEY (PlaylistId, MoodId)
);

CREATE TABLE PlaylistCategoriesBuisnessTypePlaylistMap (
  PlaylistId CHAR(36) NOT NULL,
  BuisnessTypeId INT NOT NULL,
  PRIMARY KEY (PlaylistId, BuisnessTypeId)
);

CREATE TABLE specialeventsplaylists (
  PlayerId CHAR(36) NOT NULL,
  PlaylistId CHAR(36) NOT NULL,
  PRIMARY KEY (PlayerId, PlaylistId)
);

CREATE TABLE CoreZoneLoops (
  ZoneLoopID CHAR(36) NOT NULL PRIMARY KEY,
  ZoneID CHAR(36) NOT NULL,
  Start BIGINT NOT NULL DEFAULT 0,
  End BIGINT NOT NULL DEFAULT 0,
  LengthS INT NOT NULL DEFAULT 0,
  FixedSpots TINYINT(1) NOT NULL DEFAULT 0,
  Overbookable TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE corezoneloopspot (
  ZoneLoopSpotID CHAR(36) NOT NULL PRIMARY KEY,
  ZoneLoopID CHAR(36) NULL,
  BookingID CHAR(36) NOT NULL,
  BundleID CHAR(36) NOT NULL,
  Start BIGINT NOT NULL DEFAULT 0,
  End BIGINT NOT NULL DEFAULT 0,
  StartTimeS INT NOT NULL DEFAULT 0,
  EndTimeS INT NOT NULL DEFAULT 0,
  LengthS INT NULL,
  PlayOrder INT NOT NULL DEFAULT 0,
  WeekDays INT NOT NULL DEFAULT 0
);

CREATE TABLE CoreZoneLayout (
  ZoneID CHAR(36) NOT NULL PRIMARY KEY,
  PlayerID CHAR(36) NOT NULL,
  Z INT NOT NULL DEFAULT 0,
  DefaultDurationS INT NOT NULL DEFAULT 0,
  X INT NOT NULL DEFAULT 0,
  Y INT NOT NULL DEFAULT 0,
  Width INT NOT NULL DEFAULT 0,
  Height INT NOT NULL DEFAULT 0,
  Volume INT NOT NULL DEFAULT 0,
  BgFadeIn INT NOT NULL DEFAULT 0,
  BgFadeOut INT NOT NULL DEFAULT 0,
  FadeCross INT NOT NULL DEFAULT 0,
  FadeIn INT NOT NULL DEFAULT 0,
  FadeOut INT NOT NULL DEFAULT 0,
  StackWidth INT NOT NULL DEFAULT 0,
  StackHeight INT NOT NULL DEFAULT 0,
  Screen INT NOT NULL DEFAULT 0,
  StartX INT NOT NULL DEFAULT 0,
  StartY INT NOT NULL DEFAULT 0,
  HC VARCHAR(255) NULL,
  A INT NULL
);

CREATE TABLE ReelPlaylistFolderMap (
  ReelPlaylistId CHAR(36) NOT NULL PRIMARY KEY,
  FolderId INT NOT NULL
);

CREATE TABLE ClientHomeFolder (
  ClientId CHAR(36) NOT NULL PRIMARY KEY,
  AdvertFolderId INT NULL
);
