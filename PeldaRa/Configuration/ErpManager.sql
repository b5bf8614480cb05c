-- Schema of the local database GESCOMConst.SQLITE_DATABASE_FILE (created by
-- GESCOMUtility.CreateHistoricDatabase when a table is missing).
CREATE TABLE IF NOT EXISTS T_HISTORIC (
    Id INTEGER NOT NULL PRIMARY KEY,
    FileId TEXT,
    Title TEXT,
    ParentFileId TEXT,
    IsFileSplitted TEXT NOT NULL DEFAULT 'false',
    Author TEXT,
    PrintDate DATETIME,
    BeginProcessing DATETIME,
    EndProcessing DATETIME,
    Status TEXT,
    InfoMessage TEXT,
    OutputType TEXT,
    IdOutput TEXT,
    RootPathOrDmsAdress TEXT,
    OutputPath TEXT,
    FileNameOrId TEXT,
    NumberOfPages INTEGER,
    FileIndex TEXT,
    Model TEXT
);
CREATE INDEX IF NOT EXISTS IX_T_HISTORIC_FileId ON T_HISTORIC (FileId);
CREATE INDEX IF NOT EXISTS IX_T_HISTORIC_ParentFileId ON T_HISTORIC (ParentFileId);
-- ERP staff data and consistency data of GESCOMDAL (ErpManagerEntities, GESCOMDAL/Model).
CREATE TABLE IF NOT EXISTS T_ERP_DATA (
    Id INTEGER NOT NULL PRIMARY KEY,
    Employer TEXT,
    SerialNumber TEXT,
    NameSurname TEXT,
    StartDate DATETIME,
    EndDate DATETIME,
    PayementDate DATETIME,
    Email TEXT,
    ElectronicAccept TEXT
);
CREATE TABLE IF NOT EXISTS T_CONSISTENCY_DATA (
    Id INTEGER NOT NULL PRIMARY KEY,
    SerialNumber TEXT,
    NameSurname TEXT,
    ElectronicAccept TEXT,
    InitialValidation BOOLEAN,
    ValidationDate DATETIME,
    Employer TEXT
);
