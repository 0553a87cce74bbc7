CREATE TABLE PcSurvey (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ClientId CHAR(36) NOT NULL,
  Name VARCHAR(255) NULL,
  Text TEXT NULL,
  UpdatedUtc DATETIME NOT NULL
);

CREATE TABLE PcSurveyAnswer (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NULL
);

CREATE TABLE PcSurveyPcSurveyAnswerMap (
  PCSurveyId INT NOT NULL,
  PCSurveyAnswerId INT NOT NULL,
  PRIMARY KEY (PCSurveyId, PCSurveyAnswerId)
);

CREATE TABLE PcSurveyPlayerMap (
  PCSurveyId INT NOT NULL,
  PlayerId CHAR(36) NOT NULL,
  PRIMARY KEY (PCSurveyId, PlayerId)
);

CREATE TABLE PcSurveyPlayerAnswer (
  PCSurveyId INT NOT NULL,
  PCSurveyAnswerId INT NOT NULL,
  PlayerId CHAR(36) NOT NULL,
  PRIMARY KEY (PCSurveyId, PCSurveyAnswerId, PlayerId)
);

CREATE TABLE PcUiTemplate (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ClientId CHAR(36) NOT NULL
);

CREATE TABLE PcUiTemplatePlayer (
  TemplateId INT NOT NULL,
  PlayerId CHAR(36) NOT NULL,
  PRIMARY KEY (TemplateId, PlayerId)
);
