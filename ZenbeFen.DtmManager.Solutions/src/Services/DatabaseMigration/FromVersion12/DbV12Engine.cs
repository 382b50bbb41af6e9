/*
 * Reads each v1.2 table the migration needs. Every public method runs its own SQL over the
 * connection supplied by the base engine and maps rows with Dapper onto flat query classes. Table
 * and column names come from the Tables constants, so each selected column must match a property
 * name on the target class; otherwise that property keeps its default. GetDeviceTypes stitches
 * four result sets together in memory, and GetLicenses combines three separate queries into one
 * DbLicenses. Apart from the connection the methods share no state, and none depends on another's
 * result.
 */
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries;
using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12
{
    /// <summary>
    /// Every method materializes its rows with ToList or ToArray before returning, so no data
    /// reader stays open once a call is done.
    /// </summary>
    internal class DbV12Engine : BaseDbEngine, IDbV12Engine
    {
        public DbV12Engine(IDbEngineSettings settings) : base(settings) { }

        /// <summary>
        /// Get a list of v1.2 packages
        /// </summary>
        public ICollection<DbPackage> GetPackages()
        {
            //Get list of package info
            string sql =
                $@"SELECT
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

            //Execute query
            using (var multi = CurrentConnection.QueryMultiple(sql))
            {
                // The single SELECT is read as the first and only result set. ToList must run
                // inside the using block, because disposing the grid reader closes the underlying
                // data reader.
                return multi.Read<DbPackage>().ToList();
            }
        }

        /// <summary>
        /// Get a list of v1.2 device types
        /// </summary>
        public ICollection<DbDeviceType> GetDeviceTypes()
        {
            //Get list of device types
            string sql =
                $@"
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

                SELECT COUNT({Tables.DeviceType.idDeviceType}) FROM {Tables.WildcardLicense.TableName};";

            //Execute query
            using (var multi = CurrentConnection.QueryMultiple(sql))
            {
                // The grid reader must be consumed in the same order as the four SELECT
                // statements: device types, interfaces, revisions, then the wildcard count.
                // Reading them in another order maps the wrong result set onto each type. The
                // device type query LEFT JOINs every lookup table, so a device type with no
                // manufacturer, package, protocol, classification or license still yields a row,
                // with those columns null. The aliases LicenseSignature and
                // LicenseWildcardAssigned exist so the columns match DbDeviceType property names.
                List<DbDeviceType> deviceTypes = multi.Read<DbDeviceType>().ToList();

                //Assign wildcard license amount.
                var interfaces = multi.Read<DbCommunicationInterface>()
                    .GroupBy(r => r.idDeviceType)
                    .ToDictionary(g => g.Key, g => g.AsEnumerable());

                // Interfaces and revisions are grouped by idDeviceType into dictionaries, so each
                // device type finds its children with one lookup instead of scanning every row. A
                // device type with no child rows simply has no key.
                var revisions = multi.Read<DbDeviceRevision>()
                    .GroupBy(r => r.idDeviceType)
                    .ToDictionary(g => g.Key, g => g.AsEnumerable());

                // COUNT always returns exactly one row, which ReadSingle requires. It counts the
                // wildcard rows whose idDeviceType is not null; for example, one assigned wildcard
                // row gives 1.
                int wildcardCount = multi.ReadSingle<int>();

                foreach (DbDeviceType deviceType in deviceTypes)
                {
                    // The same table-wide count is copied onto every device type; it is not a
                    // per-device value.
                    deviceType.LicenseWildcardCount = wildcardCount;

                    // With no matching key, CommunicationInterfaces keeps its default of null
                    // rather than an empty sequence, so code that reads it has to handle null.
                    if (interfaces.TryGetValue(deviceType.idDeviceType, out var d))
                        deviceType.CommunicationInterfaces = d;

                    // As with interfaces, DeviceRevisions stays null when the device type has no
                    // revision rows.
                    if (revisions.TryGetValue(deviceType.idDeviceType, out var s))
                    {
                        // The revision query selects no GUID, so each revision takes its parent's
                        // DeviceTypeGuid below. The change persists because the dictionary holds
                        // materialized groupings, and enumerating again yields the same objects.
                        deviceType.DeviceRevisions = s;

                        //Assign device type GUID from the parent
                        foreach (DbDeviceRevision revision in deviceType.DeviceRevisions)
                            revision.DeviceTypeGuid = deviceType.DeviceTypeGuid;
                    }
                }

                // An empty device type table returns an empty list, but the other three result
                // sets are still read first.
                return deviceTypes;
            };
        }

        /// <summary>
        /// Get a list of v1.2 UIPs
        /// </summary>
        public ICollection<DbUip> GetUips()
        {
            // Produces one row per UIP. The LEFT JOINs keep UIPs whose runtime, assembly or
            // package row is missing, leaving those DbUip fields null.
            string sql =
                $@"SELECT 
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
                LEFT JOIN {Tables.Package.TableName} AS d ON a.{Tables.Uip.idPackage}=d.{Tables.Package.idPackage};";

            // ToList turns the mapped rows into the ICollection the interface method returns.
            return CurrentConnection.Query<DbUip>(sql).ToList();
        }

        /// <summary>
        /// Get a list of v1.2 documents
        /// </summary>
        public ICollection<DbDocument> GetDocuments()
        {
            // Each document row carries its type name and its package's GUID and version. These
            // come through LEFT JOINs, so a missing type or package yields nulls instead of
            // dropping the document.
            string sql =
                $@"SELECT 
                a.{Tables.Document.DocumentGuid},
                a.{Tables.Document.DocumentFilePath},
                b.{Tables.DocumentType.DocumentTypeName},
                c.{Tables.Package.PackageGuid},
                c.{Tables.Package.PackageVersion}
            FROM {Tables.Document.TableName} AS a
            LEFT JOIN {Tables.DocumentType.TableName} AS b ON a.{Tables.Document.idDocumentType}= b.{Tables.DocumentType.idDocumentType}
            LEFT JOIN {Tables.Package.TableName} AS c ON a.{Tables.Document.idPackage}=c.{Tables.Package.idPackage};";

            return CurrentConnection.Query<DbDocument>(sql).ToList();
        }

        /// <summary>
        /// Get a list of v1.2 options
        /// </summary>
        public ICollection<DbOption> GetOptions()
        {
            //Get data
            string sql =
                $@"
                SELECT 
                    {Tables.Option.OptionName},
                    {Tables.Option.OptionValue}
                FROM  {Tables.Option.TableName};";

            // No parameters are bound; the null is cast to object so it goes to the param
            // argument. Name and value pairs come back as stored, one per row, with no merging of
            // repeated names.
            return CurrentConnection.Query<DbOption>(sql, (object)null).ToList();
        }

        /// <summary>
        /// Get v1.2 license data
        /// </summary>
        public DbLicenses GetLicenses()
        {
            // The result is filled by three independent queries in turn. If any query throws, the
            // exception propagates and no partly filled object is returned.
            DbLicenses result = new DbLicenses();

            //Get list of licenses
            string sql =
            $@"SELECT 
                {Tables.License.Version},
                {Tables.License.Published},
                {Tables.License.Imported}
            FROM {Tables.License.TableName};";

            var licenses = CurrentConnection.Query<DbLicense>(sql, (Object)null);
            result.Licenses = licenses.ToList();

            //Get list of license device types
            sql =
                $@"SELECT 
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

            // Each license device type carries the manufacturer code and protocol from a LEFT
            // JOIN. A device type whose manufacturer row is missing is still returned, without
            // manufacturer values.
            var licenseDeviceTypes = CurrentConnection.Query<DbLicenseDeviceType>(sql, (Object)null);
            result.LicenseDeviceTypes = licenseDeviceTypes.ToList();

            //Get list of license manufacturers
            sql =
            $@"SELECT 
            {Tables.LicenseManufacturer.ManufacturerCode},
            {Tables.LicenseManufacturer.ManufacturerName},
            {Tables.LicenseManufacturer.IdProtocol}
            FROM {Tables.LicenseManufacturer.TableName};";

            // Manufacturers are also read as their own list, which includes any that no license
            // device type references.
            var licenseDeviceManufacturers = CurrentConnection.Query<DbLicenseManufacturer>(sql, (Object)null);
            result.LicenseManufacturers = licenseDeviceManufacturers.ToList();

            return result;
        }

        /// <summary>
        /// Get v1.2 wildcard license data
        /// </summary>
        public DbWildcardLicense GetWilcardLicense()
        {
            //Get the existing wildcard record
            string sql =
            $@"SELECT 
                {Tables.WildcardLicense.idDeviceType},
                {Tables.WildcardLicense.Assigned}
            FROM {Tables.WildcardLicense.TableName}";

            // ToArray allows the first row to be indexed below. Only that first row is used, so
            // any further wildcard rows are ignored.
            var wildcards = CurrentConnection.Query<DbWildcardLicense>(sql, (Object)null).ToArray();

            //Get the 1.2 GUID of the device type
            if (wildcards.Any())
            {
                // The stored idDeviceType is the key used to look up the GUID in the device type
                // table.
                var deviceTypeId = wildcards[0].idDeviceType;

                //Get the Device Type GUID
                //On versions prior to 1.3, the DeviceTypeID was the primary key and not the table key.
                sql = $@"SELECT {Tables.DeviceType.DeviceTypeGuid}
                    FROM {Tables.DeviceType.TableName}
                    WHERE {Tables.DeviceType.idDeviceType} = @deviceTypeId";

                // The query is parameterized through the anonymous object, so @deviceTypeId binds
                // to the local value. The code expects that device type row to exist, because the
                // GUID is taken from the first returned row.
                var deviceTypes = CurrentConnection.Query<DbDeviceType>(sql, new { deviceTypeId });

                //Overwrite the wildcard type with new information
                return new DbWildcardLicense
                {
                    idDeviceType = deviceTypeId,
                    Assigned = wildcards[0].Assigned,
                    DeviceTypeGuid = deviceTypes.ToArray()[0].DeviceTypeGuid
                };
            }

            // An empty wildcard table yields null rather than an empty object, so callers have to
            // test for null.
            return null;
        }
    }
}
