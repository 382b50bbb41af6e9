using System;
using System.Data.SQLite;
using System.IO;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Constants;
using IOPath = System.IO.Path;

namespace ZenbeFen.FdiDtm.Data.Tests
{
    /// <summary>
    /// A DTM data folder in a temporary directory: Core/ holds a copy of the encrypted catalog template database that
    /// the build puts beside the assemblies, filled with one HART device type as an import stores it.
    /// </summary>
    internal sealed class CatalogFolder : IDisposable, IDbEngineSettings
    {
        public const string DeviceTypeGuid = "26000000-1234-0100-0101-010100000000";
        public const string UipGuid = "6A5C7D1E-0000-4000-8000-000000000001";

        public string Path { get; } = IOPath.Combine(IOPath.GetTempPath(), "fdidtm-data-test-" + Guid.NewGuid().ToString("N"));

        public bool ReadOnly => true;

        public bool UsePassword => true;

        public string DatabasePath => IOPath.Combine(Path, "Core", DatabaseConstants.DatabaseName);

        public CatalogFolder()
        {
            Directory.CreateDirectory(IOPath.Combine(Path, "Core"));
            File.Copy(IOPath.Combine(AppDomain.CurrentDomain.BaseDirectory, DatabaseConstants.DatabaseName), DatabasePath);
            using (var connection = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(false, true, DatabasePath)).OpenAndReturn())
            {
                Execute(connection, "INSERT INTO DeviceManufacturer (idManufacturer, ManufacturerCode, ManufacturerName, idProtocol) VALUES (1, @Code, @Name, @Protocol)",
                    ("@Code", 0x26), ("@Name", "Test Manufacturer"), ("@Protocol", (int)CommunicationProtocol.HART));
                Execute(connection, "INSERT INTO Package (idPackage, idPackageType, PackageGuid, FdiTechVersion, PackageVersion, PackageFileName) VALUES (7, 1, @Guid, @Tech, @Version, @File)",
                    ("@Guid", "3F2504E0-4F89-11D3-9A0C-0305E82C3301"), ("@Tech", "1.3.0"), ("@Version", "1.2.0"), ("@File", "Test.fdix"));
                Execute(connection, @"INSERT INTO DeviceType (idDeviceType, idManufacturer, DeviceTypeCode, DeviceTypeGuid, DeviceTypeName, DeviceTypeDate, idDeviceClassification, DeploymentLocation, EddFilePath, idPackage)
                    VALUES (3, 1, @Code, @Guid, @Name, @Date, (SELECT idDeviceClassification FROM DeviceClassification WHERE DeviceClassificationName = 'SENSOR'), @Location, @Edd, 7)",
                    ("@Code", 0x1234), ("@Guid", DeviceTypeGuid), ("@Name", "Test Transmitter"), ("@Date", new DateTime(2024, 5, 6, 0, 0, 0, DateTimeKind.Utc)),
                    ("@Location", "0001"), ("@Edd", "edd/device.fm8"));
                Execute(connection, "INSERT INTO DeviceTypeRevision (idDeviceType, DeviceTypeRevision) VALUES (3, @R1), (3, @R2)", ("@R1", "1"), ("@R2", "2"));
                Execute(connection, "INSERT INTO CommunicationProfile (idCommunicationProfile, CommunicationProfileName, idProtocol) VALUES (1, @Name, 1)", ("@Name", "hart_fsk"));
                Execute(connection, "INSERT INTO CommunicationInterface (Version, idDeviceType, idCommunicationProfile) VALUES (@Version, 3, 1)", ("@Version", "7.0"));
                Execute(connection, "INSERT INTO Document (idPackage, idDocumentType, DocumentGuid, DocumentFilePath, DocumentSource) VALUES (7, 2, @Guid, @Path, 1)",
                    ("@Guid", "doc1"), ("@Path", "attachments/manual.pdf"));
                Execute(connection, "INSERT INTO SupportedUip (idDeviceType, UipGuid, Name, Optional, Version) VALUES (3, @Guid, @Name, 1, @Version)",
                    ("@Guid", UipGuid), ("@Name", "Ui"), ("@Version", "1.0.0"));
                Execute(connection, "INSERT INTO TranslationKey (idTranslationKey, Key) VALUES (1, @Key)", ("@Key", "Offline"));
                Execute(connection, "INSERT INTO TranslationText (idTranslationKey, Culture, Text) VALUES (1, @En, @EnText), (1, @De, @DeText)",
                    ("@En", "en-US"), ("@EnText", "Offline"), ("@De", "de-DE"), ("@DeText", "Nicht verbunden"));
            }
        }

        private static void Execute(SQLiteConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                foreach (var (name, value) in parameters)
                {
                    command.Parameters.AddWithValue(name, value);
                }
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            Directory.Delete(Path, true);
        }
    }
}
