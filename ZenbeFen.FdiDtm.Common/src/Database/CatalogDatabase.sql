-- Catalog database 6DDCA934-6119-443A-B5F9-FE5DBE0DFF08 (Core folder of a DTM data folder): the tables,
-- columns and seed rows that the iDtm (025 DbEngine) and the DtmManager (007 Tables, 004/008) read and write.
-- The build makes the encrypted template database from this file (ZenbeFen.FdiDtm.Common.csproj).
-- AUTOINCREMENT keys: the DtmManager reads sqlite_sequence, and ids of removed rows are not reused.

CREATE TABLE Option (OptionName TEXT, OptionValue TEXT);
CREATE TABLE PackageException (PackageGuid TEXT, ExceptionType INTEGER);
CREATE TABLE Protocol (idProtocol INTEGER PRIMARY KEY AUTOINCREMENT, ProtocolName TEXT, ProtocolLogo TEXT);
CREATE TABLE PackageType (idPackageType INTEGER PRIMARY KEY AUTOINCREMENT, PackageTypeName TEXT);
CREATE TABLE Runtime (idRuntime INTEGER PRIMARY KEY AUTOINCREMENT, RuntimeName TEXT);
CREATE TABLE DocumentType (idDocumentType INTEGER PRIMARY KEY AUTOINCREMENT, DocumentTypeName TEXT, Action INTEGER);
CREATE TABLE DeviceClassification (idDeviceClassification INTEGER PRIMARY KEY AUTOINCREMENT, DeviceClassificationName TEXT);
CREATE TABLE DeviceManufacturer (idManufacturer INTEGER PRIMARY KEY AUTOINCREMENT, ManufacturerCode INTEGER, ManufacturerName TEXT,
    idProtocol INTEGER, ManufacturerContact TEXT, ManufacturerUrl TEXT);
CREATE TABLE Package (idPackage INTEGER PRIMARY KEY AUTOINCREMENT, idPackageType INTEGER, PackageGuid TEXT, FdiTechVersion TEXT,
    PackageVersion TEXT, PackageMajorVersion INTEGER, PackageFileName TEXT, Imported DATETIME, SignatureStatus INTEGER,
    CertificateStatus INTEGER);
CREATE TABLE DeviceType (idDeviceType INTEGER PRIMARY KEY AUTOINCREMENT, idManufacturer INTEGER, DeviceTypeCode INTEGER,
    DeviceTypeGuid TEXT, DeviceTypeName TEXT, DeviceTypeDate DATETIME, idDeviceClassification INTEGER, DeploymentLocation TEXT,
    EddFilePath TEXT, idLicenseDeviceType INTEGER, idPackage INTEGER);
CREATE TABLE DeviceTypeRevision (idDeviceType INTEGER, DeviceTypeRevision TEXT);
CREATE TABLE DeviceTypeDocument (idDeviceType INTEGER, IdDocument INTEGER);
CREATE TABLE CommunicationProfile (idCommunicationProfile INTEGER PRIMARY KEY AUTOINCREMENT, CommunicationProfileName TEXT,
    idProtocol INTEGER);
CREATE TABLE CommunicationInterface (idCommunicationInterface INTEGER PRIMARY KEY AUTOINCREMENT, Version TEXT, idDeviceType INTEGER,
    idCommunicationProfile INTEGER);
CREATE TABLE SupportedUip (idDeviceType INTEGER, UipGuid TEXT, Name TEXT, Optional INTEGER, Version TEXT);
CREATE TABLE Document (idDocument INTEGER PRIMARY KEY AUTOINCREMENT, idPackage INTEGER, idDocumentType INTEGER, DocumentGuid TEXT,
    DocumentFilePath TEXT, DocumentSource INTEGER);
CREATE TABLE Assembly (idAssembly INTEGER PRIMARY KEY AUTOINCREMENT, AssemblyName TEXT, AssemblyPublicKeyToken TEXT,
    AssemblyVersion TEXT, AssemblyMajorVersion TEXT, AssemblyFilePath TEXT);
CREATE TABLE Uip (idUip INTEGER PRIMARY KEY AUTOINCREMENT, Information TEXT, UipVersion TEXT, UipMajorVersion INTEGER,
    FdiTechVersion TEXT, CpuArchitecture TEXT, idRuntime INTEGER, UipGuid TEXT, UipSystemLabel TEXT, UipStyle TEXT,
    Restricted DATETIME, idAssembly INTEGER, idPackage INTEGER);
CREATE TABLE WildcardLicense (idDeviceType INTEGER, Assigned DATETIME);
CREATE TABLE License (idLicense INTEGER PRIMARY KEY AUTOINCREMENT, Version INTEGER, Published DATETIME, Imported DATETIME);
CREATE TABLE LicenseManufacturer (idLicenseManufacturer INTEGER PRIMARY KEY AUTOINCREMENT, ManufacturerCode INTEGER,
    idProtocol INTEGER, ManufacturerName TEXT);
CREATE TABLE LicenseDeviceType (idLicenseDeviceType INTEGER PRIMARY KEY AUTOINCREMENT, idLicenseManufacturer INTEGER,
    DeviceTypeCode INTEGER, Published DATETIME, NotMaintained DATETIME, DeviceTypeName TEXT, DeviceClassification TEXT,
    Signature TEXT);
CREATE TABLE TranslationKey (idTranslationKey INTEGER PRIMARY KEY AUTOINCREMENT, Key TEXT, Tags TEXT);
CREATE TABLE TranslationText (idTranslationKey INTEGER NOT NULL, Culture TEXT, Text TEXT, UNIQUE (idTranslationKey, Culture));

-- Protocol ids are the CommunicationProtocol values (the iDtm stores (int)protocol as idProtocol).
INSERT INTO Protocol (idProtocol, ProtocolName) VALUES (1, 'HART'), (2, 'Profibus'), (3, 'Profinet');
INSERT INTO PackageType (PackageTypeName) VALUES ('Device'), ('Uip'), ('Communication'), ('Profile');
-- Runtime ids 1 and 2 are fixed in the iDtm's DbEngine.
INSERT INTO Runtime (idRuntime, RuntimeName) VALUES (1, '.NET Framework CLR4'), (2, 'FdiHtml1');
-- Document type ids are the DocumentType enum values (the iDtm stores (int)type); Action is DocumentTypeAction
-- (3 ShowText = TEXT, 5 HANDLED_BY_WINDOWS).
INSERT INTO DocumentType (idDocumentType, DocumentTypeName, Action) VALUES
(0, 'PNG', 5), (1, 'BMP', 5), (2, 'PDF', 5), (3, 'TXT', 3), (4, 'GSD', 3), (5, 'XML', 3), (6, 'Other', 5), (7, 'Support', 3);
-- The names of ClassificationId (the package catalog's ClassificationId); neither program inserts any.
INSERT INTO DeviceClassification (DeviceClassificationName) VALUES
('ACTUATOR'),
('ACTUATOR_ELECTRO_PNEUMATIC'),
('ACTUATOR_ELECTRIC'),
('ACTUATOR_HYDRAULIC'),
('CONVERTER'),
('CONTROLLER'),
('DISCRETE_IN'),
('DISCRETE_OUT'),
('ELECTRICAL_DISTRIBUTION'),
('ELECTRICAL_DISTRIBUTION_POWER_MONITORING'),
('FREQUENCY_CONVERTER'),
('INDICATOR'),
('NETWORK'),
('NETWORK_COMMUNICATION_SERVICE_PROVIDER'),
('NETWORK_COMPONENT'),
('NETWORK_COMPONENT_WIRELESSADAPTER'),
('NETWORK_CONNECTION_POINT'),
('REMOTEIO'),
('RECORDER'),
('SENSOR'),
('SENSOR_ACOUSTIC'),
('SENSOR_ANALYTIC'),
('SENSOR_ANALYTIC_GAS'),
('SENSOR_ANALYTIC_LIQUID'),
('SENSOR_CONCENTRATION'),
('SENSOR_DENSITY'),
('SENSOR_DENSITY_RADIOMETRIC'),
('SENSOR_FLOW'),
('SENSOR_FLOW_CORIOLIS'),
('SENSOR_FLOW_ELECTRO_MAGNETIC'),
('SENSOR_FLOW_MECHANICAL'),
('SENSOR_FLOW_RADIOMETRIC'),
('SENSOR_FLOW_THERMAL'),
('SENSOR_FLOW_ULTRASONIC'),
('SENSOR_FLOW_VORTEX_COUNTER'),
('SENSOR_LEVEL'),
('SENSOR_LEVEL_BUOYANCY'),
('SENSOR_LEVEL_CAPACITIVE'),
('SENSOR_LEVEL_ECHO'),
('SENSOR_LEVEL_HYDROSTATIC'),
('SENSOR_LEVEL_RADIOMETRIC'),
('SENSOR_MULTIVARIABLE'),
('SENSOR_POSITION'),
('SENSOR_PRESSURE'),
('SENSOR_TEMPERATURE'),
('SEMICONDUCTOR'),
('SWITCHGEAR'),
('UNIVERSAL');
INSERT INTO Option (OptionName, OptionValue) VALUES ('VERSION', '1.3');
