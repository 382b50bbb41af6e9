using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Frame.Storage;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Constants;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.ProtocolSupport;
using IOPath = System.IO.Path;

namespace ZenbeFen.FdiDtm.Protocols.Tests
{
    /// <summary>
    /// What the DTM's protocol providers run in: a DTM data folder whose encrypted catalog database (a copy of the
    /// build's template) holds the device types the tests add, an environment with the catalog reader in its
    /// container, and the frame's runtime information for the active device type. The type configuration the frame
    /// holds is made as the DTM makes it for its catalog: bus categories and identifications from the provider.
    /// </summary>
    internal sealed class DtmHost : IDisposable, IDbEngineSettings
    {
        private int _NextId = 1;

        public DtmHost()
        {
            Directory.CreateDirectory(IOPath.Combine(DataPath, "Core"));
            File.Copy(IOPath.Combine(AppDomain.CurrentDomain.BaseDirectory, DatabaseConstants.DatabaseName), DatabasePath);
            var ioc = new ServiceContainer();
            ioc.Register<DtmInstanceId>(new PerContainerLifetime());
            ioc.Register<ILocalizer, NullLocalizer>(new PerContainerLifetime());
            ioc.RegisterInstance<IDbEngine>(new DbEngine(ioc, this, null));
            ioc.RegisterInstance<ICommunicationProvider>(Device);
            ioc.RegisterInstance<ISlowCommunicationProtectorProvider>(User);
            Environment = new DtmEnvironment(ioc) { Logger = new NullLogger(), AsyncOperation = new DtmOperationManager(new NullLogger(), null), DtmDataPath = DataPath, DtmLanguage = "en-US" };
            Environment.DtmComponent = Component;
        }

        public string DataPath { get; } = IOPath.Combine(IOPath.GetTempPath(), "fdidtm-protocols-test-" + Guid.NewGuid().ToString("N"));

        public bool ReadOnly => true;

        public bool UsePassword => true;

        public string DatabasePath => IOPath.Combine(DataPath, "Core", DatabaseConstants.DatabaseName);

        public DtmEnvironment Environment { get; }

        public Component Component { get; } = new Component();

        public Device Device { get; } = new Device();

        public User User { get; } = new User();

        /// <summary>Stores a device type as a package import does; a document is a file of the type's catalog location.</summary>
        public EddGuid AddDeviceType(CommunicationProtocol protocol, int manufacturer, int deviceTypeCode, string communicationProfile, string[] revisions,
            string documentName = null, string documentText = null)
        {
            int id = _NextId++;
            var deviceType = new EddGuid(manufacturer, deviceTypeCode, 1, EddGuidType.TechnologySpecific, protocol, 1, 1);
            string location = id.ToString("D4");
            using (var connection = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(false, true, DatabasePath)).OpenAndReturn())
            {
                Execute(connection, "INSERT INTO DeviceManufacturer (idManufacturer, ManufacturerCode, ManufacturerName, idProtocol) VALUES (@Id, @Code, @Name, @Protocol)",
                    ("@Id", id), ("@Code", manufacturer), ("@Name", "Test Manufacturer"), ("@Protocol", (int)protocol));
                Execute(connection, "INSERT INTO Package (idPackage, idPackageType, PackageVersion) VALUES (@Id, 1, @Version)", ("@Id", id), ("@Version", "1.0.0"));
                Execute(connection, @"INSERT INTO DeviceType (idDeviceType, idManufacturer, DeviceTypeCode, DeviceTypeGuid, DeviceTypeName, DeviceTypeDate, DeploymentLocation, idPackage)
                    VALUES (@Id, @Id, @Code, @Guid, @Name, @Date, @Location, @Id)",
                    ("@Id", id), ("@Code", deviceTypeCode), ("@Guid", deviceType.ToString().ToUpperInvariant()), ("@Name", "Test Device"), ("@Date", DateTime.UtcNow), ("@Location", location));
                foreach (string revision in revisions)
                {
                    Execute(connection, "INSERT INTO DeviceTypeRevision (idDeviceType, DeviceTypeRevision) VALUES (@Id, @Revision)", ("@Id", id), ("@Revision", revision));
                }
                Execute(connection, "INSERT INTO CommunicationProfile (idCommunicationProfile, CommunicationProfileName, idProtocol) VALUES (@Id, @Name, @Protocol)",
                    ("@Id", id), ("@Name", communicationProfile), ("@Protocol", (int)protocol));
                Execute(connection, "INSERT INTO CommunicationInterface (Version, idDeviceType, idCommunicationProfile) VALUES (@Version, @Id, @Id)", ("@Version", "1.0"), ("@Id", id));
                if (documentName != null)
                {
                    Execute(connection, "INSERT INTO Document (idPackage, idDocumentType, DocumentFilePath, DocumentSource) VALUES (@Id, 4, @Path, 1)", ("@Id", id), ("@Path", documentName));
                    Directory.CreateDirectory(IOPath.Combine(DataPath, "Catalog", location));
                    File.WriteAllText(IOPath.Combine(DataPath, "Catalog", location, documentName), documentText);
                }
            }
            return deviceType;
        }

        public void SetOption(string name, string value)
        {
            using (var connection = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(false, true, DatabasePath)).OpenAndReturn())
            {
                Execute(connection, "INSERT INTO Option (OptionName, OptionValue) VALUES (@Name, @Value)", ("@Name", name), ("@Value", value));
            }
        }

        /// <summary>Makes <paramref name="deviceType"/> the DTM's active device type, with the type configuration the DTM gives the frame for it.</summary>
        public void Activate(ICommunicationProtocolProvider provider, EddGuid deviceType)
        {
            var dbDeviceType = Environment.IoC.GetInstance<IDbEngine>().GetDeviceType(deviceType);
            var categories = provider.CreateBusCategories(dbDeviceType.CommunicationInterfaces);
            var typeConfiguration = new DeviceTypeConfiguration(default(DeviceTypeCategory), new IdentityInfo(deviceType, dbDeviceType.DeviceTypeName, dbDeviceType.ManufacturerName, dbDeviceType.PackageVersion),
                new DatasetFormatId(deviceType), categories.First(), default(CommunicationCapability), null);
            foreach (var category in categories.Skip(1))
            {
                typeConfiguration.AddBusCategory(category);
            }
            provider.PopulateDeviceIdentInfos(typeConfiguration, dbDeviceType);
            Environment.ActiveDeviceType = deviceType;
            Component.RuntimeInformation.ActiveDeviceType = deviceType;
            Component.RuntimeInformation.TypeConfiguration = typeConfiguration;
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
            Environment.Release();
            SQLiteConnection.ClearAllPools();
            Directory.Delete(DataPath, true);
        }
    }

    /// <summary>The DTM's environment (the DTM part itself makes it at start).</summary>
    internal sealed class DtmEnvironment : DtmServiceEnvironment, IDtmEnvironment
    {
        public DtmEnvironment(IServiceContainer ioc) : base(ioc)
        {
            DtmSystemTag = Guid.NewGuid();
        }

        public IDtmComponent DtmComponent { get; set; }

        public DtmInitData DtmInitData { get; set; }

        public EddGuid ActiveDeviceType { get; set; }

        public ITypeConfiguration ActiveDeviceTypeInfo => DtmComponent.RuntimeInformation.GetDeviceType(ActiveDeviceType);
    }

    /// <summary>The frame application's side of the DTM component: its runtime information.</summary>
    internal sealed class Component : IDtmComponent
    {
        public RuntimeInformation RuntimeInformation { get; } = new RuntimeInformation();

        IDtmRuntimeInformation IDtmComponent.RuntimeInformation => RuntimeInformation;

        public IDtmLogger Logger => new NullLogger();

        public IDtmOperationController DtmOperation => null;

        public IDataset Dataset => null;

        public Fdt.Dtm.Functions.IFunctionController Functions => null;

        public Fdt.Frame.IFrame FrameApplication => null;

        public Fdt.Communication.ICommunicationChannel ParentCommunicationChannel => null;
    }

    internal sealed class RuntimeInformation : IDtmRuntimeInformation
    {
        public Guid DtmSystemTag { get; } = Guid.NewGuid();

        public string DtmRootPath => null;

        public IDtmCustomSettings CustomSettings => null;

        public Guid ActiveDeviceType { get; set; }

        public ITypeConfiguration TypeConfiguration { get; set; }

        public ITypeConfiguration GetDeviceType(Guid deviceTypeId) => deviceTypeId == ActiveDeviceType ? TypeConfiguration : null;

        public UserInfo UserInfo => null;

        public DtmApplicationState DtmState => default(DtmApplicationState);

        public OnlineState DtmOnlineState => default(OnlineState);
    }
}
