using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Constants;
using IOPath = System.IO.Path;

namespace ZenbeFen.FdiDtm.Data.Tests
{
    /// <summary>
    /// A DTM data folder in a temporary directory: Core/ holds a copy of the encrypted catalog template database that
    /// the build puts beside the assemblies; device types go in as a package import stores them (parameterized SQL),
    /// each with its package folder Catalog/&lt;deployment location&gt;.
    /// </summary>
    internal sealed partial class CatalogFolder : IDisposable
    {
        /// <summary>The HART transmitter (manufacturer 0x26, device type 0x1234) as an EddGuid.</summary>
        public const string DeviceTypeGuid = "00000026-1234-5001-8000-010100000001";
        public const string UipGuid = "6A5C7D1E-0000-4000-8000-000000000001";

        private readonly Dictionary<EddGuid, int> _Ids = new Dictionary<EddGuid, int>();

        /// <summary>
        /// A data folder whose catalog holds the HART transmitter <see cref="DeviceTypeGuid"/> (revisions 1 and 2, a
        /// PDF document, the UIP <see cref="UipGuid"/>) and one translated text.
        /// </summary>
        public CatalogFolder() : this(true)
        {
        }

        /// <summary>A data folder whose catalog holds that transmitter, or no device type at all.</summary>
        public CatalogFolder(bool withTransmitter)
        {
            Directory.CreateDirectory(IOPath.Combine(Path, "Core"));
            File.Copy(IOPath.Combine(AppDomain.CurrentDomain.BaseDirectory, DatabaseConstants.DatabaseName), DatabasePath);
            if (!withTransmitter)
            {
                return;
            }
            var transmitter = AddDeviceType(CommunicationProtocol.HART, 0x26, 0x1234, "hart_fsk", "7.0", "1", "2");
            AddDocument(transmitter, 2, "attachments/manual.pdf");
            Execute("INSERT INTO SupportedUip (idDeviceType, UipGuid, Name, Optional, Version) VALUES (@Id, @Guid, @Name, @Optional, @Version)",
                ("@Id", _Ids[transmitter]), ("@Guid", UipGuid), ("@Name", "Ui"), ("@Optional", 1), ("@Version", "1.0.0"));
            Execute("INSERT INTO TranslationKey (idTranslationKey, Key) VALUES (@Id, @Key)", ("@Id", 1), ("@Key", "Offline"));
            Execute("INSERT INTO TranslationText (idTranslationKey, Culture, Text) VALUES (@Id, @En, @EnText), (@Id, @De, @DeText)",
                ("@Id", 1), ("@En", "en-US"), ("@EnText", "Offline"), ("@De", "de-DE"), ("@DeText", "Nicht verbunden"));
        }

        public string Path { get; } = IOPath.Combine(IOPath.GetTempPath(), "catalog-test-" + Guid.NewGuid().ToString("N"));

        public string DatabasePath => IOPath.Combine(Path, "Core", DatabaseConstants.DatabaseName);

        /// <summary>
        /// Stores a device type as a package import does (manufacturer, package, type, revisions, communication
        /// interface) and makes its package folder.
        /// </summary>
        public EddGuid AddDeviceType(CommunicationProtocol protocol, int manufacturer, int deviceTypeCode, string communicationProfile, string interfaceVersion,
            params string[] revisions)
        {
            int id = _Ids.Count + 1;
            var deviceType = new EddGuid(manufacturer, deviceTypeCode, 1, EddGuidType.TechnologySpecific, protocol, 1, 1);
            _Ids.Add(deviceType, id);
            Execute("INSERT INTO DeviceManufacturer (idManufacturer, ManufacturerCode, ManufacturerName, idProtocol) VALUES (@Id, @Code, @Name, @Protocol)",
                ("@Id", id), ("@Code", manufacturer), ("@Name", "Test Manufacturer"), ("@Protocol", (int)protocol));
            Execute("INSERT INTO Package (idPackage, idPackageType, PackageGuid, FdiTechVersion, PackageVersion, PackageFileName) VALUES (@Id, @Type, @Guid, @Tech, @Version, @File)",
                ("@Id", id), ("@Type", 1), ("@Guid", Guid.NewGuid().ToString().ToUpperInvariant()), ("@Tech", "1.3.0"), ("@Version", "1.2.0"), ("@File", "Test.fdix"));
            Execute(@"INSERT INTO DeviceType (idDeviceType, idManufacturer, DeviceTypeCode, DeviceTypeGuid, DeviceTypeName, DeviceTypeDate, idDeviceClassification, DeploymentLocation, EddFilePath, idPackage)
                VALUES (@Id, @Id, @Code, @Guid, @Name, @Date, (SELECT idDeviceClassification FROM DeviceClassification WHERE DeviceClassificationName = @Classification), @Location, @Edd, @Id)",
                ("@Id", id), ("@Code", deviceTypeCode), ("@Guid", deviceType.ToString().ToUpperInvariant()), ("@Name", "Test Transmitter"),
                ("@Date", new DateTime(2024, 5, 6, 0, 0, 0, DateTimeKind.Utc)), ("@Classification", "SENSOR"), ("@Location", Location(id)), ("@Edd", "edd/device.fm8"));
            foreach (string revision in revisions)
            {
                Execute("INSERT INTO DeviceTypeRevision (idDeviceType, DeviceTypeRevision) VALUES (@Id, @Revision)", ("@Id", id), ("@Revision", revision));
            }
            Execute("INSERT INTO CommunicationProfile (idCommunicationProfile, CommunicationProfileName, idProtocol) VALUES (@Id, @Name, @Protocol)",
                ("@Id", id), ("@Name", communicationProfile), ("@Protocol", (int)protocol));
            Execute("INSERT INTO CommunicationInterface (Version, idDeviceType, idCommunicationProfile) VALUES (@Version, @Id, @Id)", ("@Version", interfaceVersion), ("@Id", id));
            Directory.CreateDirectory(IOPath.Combine(Path, "Catalog", Location(id)));
            return deviceType;
        }

        /// <summary>Stores a document of the device type's package; with a text, the file is written into the package folder.</summary>
        public void AddDocument(EddGuid deviceType, int documentType, string filePath, string text = null)
        {
            int id = _Ids[deviceType];
            Execute("INSERT INTO Document (idPackage, idDocumentType, DocumentGuid, DocumentFilePath, DocumentSource) VALUES (@Id, @Type, @Guid, @Path, @Source)",
                ("@Id", id), ("@Type", documentType), ("@Guid", Guid.NewGuid().ToString()), ("@Path", filePath), ("@Source", 1));
            if (text != null)
            {
                File.WriteAllText(IOPath.Combine(Path, "Catalog", Location(id), filePath), text);
            }
        }

        public void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using (var connection = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(false, true, DatabasePath)).OpenAndReturn())
            using (var command = new SQLiteCommand(sql, connection))
            {
                foreach (var (name, value) in parameters)
                {
                    command.Parameters.AddWithValue(name, value);
                }
                command.ExecuteNonQuery();
            }
        }

        private static string Location(int id) => id.ToString("D4");

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
