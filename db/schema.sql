-- The database the program and the tests use (MariaDB/MySQL), with the user that
-- App.config's "TencetnMySQL" connection string names.
CREATE DATABASE IF NOT EXISTS ews CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'ews'@'127.0.0.1' IDENTIFIED BY 'ews';
CREATE USER IF NOT EXISTS 'ews'@'localhost' IDENTIFIED BY 'ews';
GRANT ALL PRIVILEGES ON ews.* TO 'ews'@'127.0.0.1';
GRANT ALL PRIVILEGES ON ews.* TO 'ews'@'localhost';
FLUSH PRIVILEGES;

USE ews;

-- GlobalConfig.UseWaveDataTable: the event's JSON and waveform blobs; several rows of one
-- event are joined in row order.
CREATE TABLE IF NOT EXISTS wave_data (
  Id        INT AUTO_INCREMENT PRIMARY KEY,
  EventTime DATETIME(3) NOT NULL,
  JsonFile  LONGBLOB,
  WaveData  LONGBLOB,
  KEY (EventTime)
);

-- GlobalConfig.UseResultTable: located events. X is north and Y is east.
CREATE TABLE IF NOT EXISTS realtime_result (
  EventID   INT AUTO_INCREMENT PRIMARY KEY,
  EventTime DATETIME(3) NOT NULL,
  X         DOUBLE NOT NULL,
  Y         DOUBLE NOT NULL,
  Z         DOUBLE NOT NULL,
  ML        DOUBLE NOT NULL,
  RMS       DOUBLE NOT NULL DEFAULT 0,
  LocSta    INT NOT NULL DEFAULT 0,
  MLSta     INT NOT NULL DEFAULT 0,
  KEY (EventTime)
);
