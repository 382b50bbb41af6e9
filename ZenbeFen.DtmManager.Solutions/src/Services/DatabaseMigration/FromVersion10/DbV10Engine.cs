/*
 * Reads each table group of a version 10 database into row objects for migration, using Dapper on
 * the connection provided by the base engine. Each public method builds its SQL from the Tables
 * name constants, runs it, and returns lists instead of lazy sequences. No method depends on an
 * earlier call. GetDeviceTypes does the most work: it reads four result sets in one batch and
 * attaches interfaces and revisions to each device type. It also rewrites the protocol and GUID of
 * PROFIBUS devices before that GUID is copied onto revisions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10.Queries;
using Dapper;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10
{
    internal class DbV10Engine : BaseDbEngine, IDbV10Engine
    {
        public DbV10Engine(IDbEngineSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Returns one DbUip per UIP row, with runtime name, assembly details and package GUID and
        /// version joined in. Because every join is a LEFT JOIN, a UIP whose runtime, assembly or
        /// package id matches nothing still appears, with those columns null.
        /// </summary>
        public IEnumerable<DbUip> GetUips()
        {
            var queryUips = new StringBuilder();
            queryUips.Append($@"SELECT 
                    a.{Tables.Uip.UipGuid},
                    a.{Tables.Uip.UipSystemLabel},
                    a.{Tables.Uip.UipStyle},
                    a.{Tables.Uip.UipVersion},
                    a.{Tables.Uip.UipMajorVersion},
                    a.{Tables.Uip.FdiTechVersion},
                    a.{Tables.Uip.CpuArchitecture},
                    a.{Tables.Uip.Restricted},
                    b.{Tables.Runtime.RuntimeName},
                    c.{Tables.Assembly.AssemblyName},
                    c.{Tables.Assembly.AssemblyPublicKeyToken},
                    c.{Tables.Assembly.AssemblyVersion},
                    c.{Tables.Assembly.AssemblyMajorVersion},
                    c.{Tables.Assembly.AssemblyFilePath},
                    d.{Tables.Package.PackageGuid},
                    d.{Tables.Package.PackageVersion}
                FROM {Tables.Uip.TableName} AS a
                LEFT JOIN {Tables.Runtime.TableName} AS b ON a.{Tables.Uip.idRuntime}=b.{Tables.Runtime.idRuntime}
                LEFT JOIN {Tables.Assembly.TableName} AS c ON a.{Tables.Uip.idAssembly}=c.{Tables.Assembly.idAssembly}
                LEFT JOIN {Tables.Package.TableName} AS d ON a.{Tables.Uip.idPackage}=d.{Tables.Package.idPackage};");

            // Dapper maps each column to the DbUip property of the same name, and ToList finishes
            // reading before the method returns.
            return CurrentConnection.Query<DbUip>(queryUips.ToString()).ToList();
        }

        /// <summary>
        /// The first SELECT yields one row per device type with manufacturer, classification,
        /// package, protocol and license columns. The second lists every communication interface
        /// with its profile name. The third lists revision codes, and the fourth counts wildcard
        /// license rows. Rows are matched in memory by idDeviceType. Example: interface rows for
        /// ids 3, 3 and 7 become map entries 3 → two interfaces and 7 → one.
        /// </summary>
        public IEnumerable<DbDeviceType> GetDeviceTypes()
        {
            var queryDeviceType = new StringBuilder();
            // The aliases LicenseSignature, LicenseWildcardAssigned and DeviceRevision make
            // columns match property names. COUNT counts only wildcard rows whose idDeviceType is
            // not null.
            queryDeviceType.Append($@"
                SELECT 
                    d.{Tables.DeviceType.idDeviceType},

                    d.{Tables.DeviceType.DeviceTypeCode},
                    d.{Tables.DeviceType.DeviceTypeGuid},
                    d.{Tables.DeviceType.DeviceTypeName},
                    d.{Tables.DeviceType.DeviceTypeDate},
                    d.{Tables.DeviceType.DeploymentLocation},
                    d.{Tables.DeviceType.EddFilePath},

                    m.{Tables.DeviceManufacturer.ManufacturerCode},
                    m.{Tables.DeviceManufacturer.ManufacturerName},

                    c.{Tables.DeviceClassification.DeviceClassificationName},

                    q.{Tables.Package.PackageVersion},
                    q.{Tables.Package.PackageFileName},
                    q.{Tables.Package.idPackage},
                    q.{Tables.Package.PackageGuid},
                    q.{Tables.Package.PackageVersion},

                    p.{Tables.Protocol.ProtocolName},
                    p.{Tables.Protocol.IdProtocol},

                    l.{Tables.LicenseDeviceType.Signature} AS LicenseSignature,
                    l.{Tables.LicenseDeviceType.NotMaintained},

                    w.{Tables.WildcardLicense.Assigned} AS LicenseWildcardAssigned
                FROM {Tables.DeviceType.TableName} AS d
                LEFT JOIN {Tables.DeviceManufacturer.TableName}   AS m ON m.{Tables.DeviceManufacturer.idManufacturer} = d.{Tables.DeviceType.idManufacturer}
                LEFT JOIN {Tables.Package.TableName}              AS q ON q.{Tables.Package.idPackage} = d.{Tables.DeviceType.idPackage}
                LEFT JOIN {Tables.Protocol.TableName}             AS p on p.{Tables.Protocol.IdProtocol} = m.{Tables.DeviceManufacturer.idProtocol}
                LEFT JOIN {Tables.DeviceClassification.TableName} AS c ON c.{Tables.DeviceClassification.idDeviceClassification} = d.{Tables.DeviceType.idDeviceClassification}
                LEFT JOIN {Tables.LicenseDeviceType.TableName}    AS l ON l.{Tables.LicenseDeviceType.IdLicenseDeviceType} = d.{Tables.DeviceType.idLicenseDeviceType}
                LEFT JOIN {Tables.WildcardLicense.TableName}      AS w ON w.{Tables.WildcardLicense.idDeviceType} = d.{Tables.DeviceType.idDeviceType};

                SELECT 
                    i.{Tables.DeviceType.idDeviceType},
                    p.{Tables.CommunicationProfile.CommunicationProfileName},
                    i.{Tables.CommunicationInterface.Version} 
                FROM {Tables.CommunicationInterface.TableName} AS i
                    LEFT JOIN {Tables.CommunicationProfile.TableName} AS p ON p.{Tables.CommunicationProfile.idCommunicationProfile} = i.{Tables.CommunicationInterface.idCommunicationProfile};

                SELECT 
                    {Tables.DeviceType.idDeviceType},
                    {Tables.DeviceTypeRevision.DeviceTypeRevisionCode} AS DeviceRevision
                FROM {Tables.DeviceTypeRevision.TableName};

                SELECT COUNT({Tables.DeviceType.idDeviceType}) FROM {Tables.WildcardLicense.TableName};");

            // The Read calls below must keep the order of the SELECT statements, since each call
            // consumes the next result set.
            using (var multi = CurrentConnection.QueryMultiple(queryDeviceType.ToString()))
            {
                var deviceTypes = multi.Read<DbDeviceType>().ToList();

                // Device types with no interface rows get no entry in this map.
                var portMap = multi.Read<DbCommunicationInterface>().GroupBy(r => r.idDeviceType).ToDictionary(g => g.Key, g => g.AsEnumerable());

                var reviesionMap = multi.Read<DbDeviceRevision>().GroupBy(r => r.idDeviceType).ToDictionary(g => g.Key, g => g.AsEnumerable());

                // COUNT always yields one row. That single total goes to every device type; it is
                // not a per-type count.
                var wilcardLicenses = multi.ReadSingle<int>();

                foreach (var deviceTypeType in deviceTypes)
                {
                    deviceTypeType.LicenseWildcardCount = wilcardLicenses;

                    if (portMap.TryGetValue(deviceTypeType.idDeviceType, out IEnumerable<DbCommunicationInterface> ports))
                    {
                        deviceTypeType.CommunicationInterfaces = ports;
                    }

                    // Must run after the ports are attached, because the PROFIBUS check reads
                    // CommunicationInterfaces.
                    FixProtocolIdByProfibusDevice(deviceTypeType);

                    if (reviesionMap.TryGetValue(deviceTypeType.idDeviceType, out IEnumerable<DbDeviceRevision> devicesRev))
                    {
                        deviceTypeType.DeviceRevisions = devicesRev;

                        // Revisions carry the device type GUID after the PROFIBUS correction
                        // above, so they keep the GUID of their device type.
                        foreach (var deviceRevision in deviceTypeType.DeviceRevisions)
                        {
                            deviceRevision.DeviceTypeGuid = deviceTypeType.DeviceTypeGuid;
                        }
                    }
                }
                return deviceTypes;
            }
        }

        /// <summary>
        /// Scans the interfaces in order and acts on the first whose profile name equals the text
        /// of profibus_dp or profibus_pa. It sets idProtocol to the numeric value of
        /// CommunicationProtocol.Profibus and rebuilds the GUID with Profibus as its protocol part,
        /// keeping every other part. The comparison is ordinal and case-sensitive. If nothing
        /// matches, the device type stays as read.
        /// </summary>
        private void FixProtocolIdByProfibusDevice(DbDeviceType deviceTypeType)
        {
            foreach (var communicationInterface in deviceTypeType.CommunicationInterfaces)
            {
                if (communicationInterface.CommunicationProfileName == CommunicationProfile.profibus_dp.ToString()
                    ||
                    communicationInterface.CommunicationProfileName == CommunicationProfile.profibus_pa.ToString())
                {
                    var communicationProtocol = (int)CommunicationProtocol.Profibus;
                    deviceTypeType.idProtocol = communicationProtocol;
                    var oldGuid = new EddGuid(deviceTypeType.DeviceTypeGuid);
                    var newGuid = new EddGuid(oldGuid.Manufacturer, oldGuid.DeviceType, oldGuid.EddGuidVersion, oldGuid.EddGuidType, CommunicationProtocol.Profibus, oldGuid.MajorCoreVersion, oldGuid.MajorPackageVersion);
                    deviceTypeType.DeviceTypeGuid = newGuid.ToString();
                    // Stops at the first match, so the GUID is rebuilt once even when both
                    // PROFIBUS profiles are listed.
                    return;
                }
            }
        }

        public IEnumerable<DbPackage> GetPackages()
        {
            var queryPackages = $@"SELECT
                    {Tables.Package.idPackage},
                    {Tables.Package.idPackageType},
                    {Tables.Package.PackageVersion},
                    {Tables.Package.PackageMajorVersion},
                    {Tables.Package.FdiTechVersion},
                    {Tables.Package.PackageGuid},
                    {Tables.Package.PackageFileName},
                    {Tables.Package.Imported},
                    {Tables.Package.SignatureStatus},
                    {Tables.Package.CertificateStatus}
                FROM {Tables.Package.TableName}";

            // The batch holds one SELECT, so only one result set is read. The using block disposes
            // the reader after the list is built.
            using (var multi = CurrentConnection.QueryMultiple(queryPackages))
            {
                return multi.Read<DbPackage>().ToList();
            }
        }

        public IEnumerable<DbOption> GetOptions()
        {
            var queryOptions = $@"
                SELECT 
                    {Tables.Option.OptionName},
                    {Tables.Option.OptionValue}
                FROM  {Tables.Option.TableName};";

            return CurrentConnection.Query<DbOption>(queryOptions).ToList();
        }

        // ReSharper disable once InconsistentNaming
        public DbLicenses GetLicenses()
        {
            // Fills the three lists of a DbLicenses from three queries run one after another:
            // licenses, license device types with manufacturer code and protocol, then license
            // manufacturers.
            var dbLicenses = new DbLicenses();

            var queryLicense = $@"SELECT 
                {Tables.License.Version},
                {Tables.License.Published},
                {Tables.License.Imported}
            FROM {Tables.License.TableName};";   
            
            IEnumerable<DbLicense> licenses = CurrentConnection.Query<DbLicense>(queryLicense);

            dbLicenses.Licenses = licenses.ToList();

            queryLicense = $@"SELECT 
                a.{Tables.LicenseDeviceType.DeviceTypeCode},
                a.{Tables.LicenseDeviceType.Published},
                a.{Tables.LicenseDeviceType.NotMaintained},
                a.{Tables.LicenseDeviceType.DeviceTypeName},
                a.{Tables.LicenseDeviceType.DeviceClassification},
                a.{Tables.LicenseDeviceType.Signature},
                b.{Tables.LicenseManufacturer.ManufacturerCode},
                b.{Tables.LicenseManufacturer.IdProtocol}
            FROM {Tables.LicenseDeviceType.TableName} AS a
            LEFT JOIN {Tables.LicenseManufacturer.TableName} AS b ON a.{Tables.LicenseDeviceType.IdLicenseManufacturer}=b.{Tables.LicenseManufacturer.idLicenseManufacturer};";

            // The LEFT JOIN keeps license device types whose manufacturer id matches nothing;
            // their manufacturer columns come back null.
            IEnumerable<DbLicenseDeviceType> licenseDeviceTypes = CurrentConnection.Query<DbLicenseDeviceType>(queryLicense);

            dbLicenses.LicenseDeviceTypes = licenseDeviceTypes.ToList();

            queryLicense = $@"SELECT 
            {Tables.LicenseManufacturer.ManufacturerCode},
            {Tables.LicenseManufacturer.ManufacturerName},
            {Tables.LicenseManufacturer.IdProtocol}
            FROM {Tables.LicenseManufacturer.TableName};";

            IEnumerable<DbLicenseManufacturer> licenseManufacturers = CurrentConnection.Query<DbLicenseManufacturer>(queryLicense);

            dbLicenses.LicenseManufacturers = licenseManufacturers.ToList();

            return dbLicenses;
        }

        // ReSharper disable once InconsistentNaming
        public DbWildcardLicense GetWilcardLicense()
        {
            // Reads all wildcard rows but uses only the first. Without ORDER BY, the database
            // decides which row comes first when there are several.
            var queryWilcardLicense = $@"SELECT 
                {Tables.WildcardLicense.idDeviceType},
                {Tables.WildcardLicense.Assigned}
            FROM {Tables.WildcardLicense.TableName}";

            var wilcardLicenses = CurrentConnection.Query<DbWildcardLicense>(queryWilcardLicense).ToArray();

            // An empty wildcard table yields null.
            if (wilcardLicenses.Any())
            {
                var idMainDeviceType = wilcardLicenses[0].idDeviceType;

                // @idMainDeviceType is bound from the same-named property of the anonymous object,
                // so the id is sent as a parameter rather than spliced into the SQL.
                queryWilcardLicense = $@"SELECT {Tables.DeviceType.DeviceTypeGuid}
                    FROM {Tables.DeviceType.TableName}
                    WHERE {Tables.DeviceType.idDeviceType} = @idMainDeviceType";

                var deviceTypes = CurrentConnection.Query<DbDeviceType>(queryWilcardLicense, new { idMainDeviceType }).ToArray();

                // deviceTypes[0] requires a device type with that id; with no matching row, the
                // indexer throws.
                return new DbWildcardLicense
                {
                    idDeviceType = idMainDeviceType,
                    Assigned = wilcardLicenses[0].Assigned,
                    DeviceTypeGuid = deviceTypes[0].DeviceTypeGuid
                };
            }
            return null;
        }

        /// <summary>
        /// Returns one DbDocument per document, with its type name and its package GUID and
        /// version. The LEFT JOINs keep documents whose type or package matches nothing, with those
        /// fields null.
        /// </summary>
        public IEnumerable<DbDocument> GetDocuments()
        {
            var queryDocuments = $@"SELECT 
                a.{Tables.Document.DocumentGuid},
                a.{Tables.Document.DocumentFilePath},
                b.{Tables.DocumentType.DocumentTypeName},
                c.{Tables.Package.PackageGuid},
                c.{Tables.Package.PackageVersion}
            FROM {Tables.Document.TableName} AS a
            LEFT JOIN {Tables.DocumentType.TableName} AS b ON a.{Tables.Document.idDocumentType}= b.{Tables.DocumentType.idDocumentType}
            LEFT JOIN {Tables.Package.TableName} AS c ON a.{Tables.Document.idPackage}=c.{Tables.Package.idPackage};";

            return CurrentConnection.Query<DbDocument>(queryDocuments).ToList();
        }
    }
}
