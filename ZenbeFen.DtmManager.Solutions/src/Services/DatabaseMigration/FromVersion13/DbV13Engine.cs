/*
 * Reads packages, device types, UIPs, documents, options and license data out of a database
 * through Dapper. Each Get method builds its SQL from the Tables name constants and runs it on the
 * connection the base engine holds. Dapper maps result columns onto the Db* query classes by name,
 * so a column alias or property name that differs breaks the mapping without an error. The methods
 * share no state beyond that connection and can be called in any order. Every one copies its rows
 * into a list or array before returning. GetDeviceTypes alone stitches several result sets of one
 * batch together in memory.
 */
using System;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using log4net;
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using log4net.Repository.Hierarchy;
using ZenbeFen.DtmManager.Environment;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13
{
    /// <summary>
    /// All data comes straight from queries; the settings given to the constructor are only handed
    /// on to BaseDbEngine, which supplies CurrentConnection.
    /// </summary>
    internal class DbV13Engine : BaseDbEngine, IDbV13Engine
    {
        public DbV13Engine(IDbEngineSettings settings) : base(settings)
        { }
        /// <summary>
        /// Returns one DbPackage per row of the package table, with no join or filter; an empty
        /// table gives an empty list.
        /// </summary>
        public ICollection<DbPackage> GetPackages()
        {
            var query = $"SELECT\r\n" +
                        $"                    {Tables.Package.idPackage},\r\n" +
                        $"                    {Tables.Package.idPackageType},\r\n" +
                        $"                    {Tables.Package.PackageVersion},\r\n" +
                        $"                    {Tables.Package.PackageMajorVersion},\r\n" +
                        $"                    {Tables.Package.FdiTechVersion},\r\n" +
                        $"                    {Tables.Package.PackageGuid},\r\n" +
                        $"                    {Tables.Package.PackageFileName},\r\n" +
                        $"                    {Tables.Package.Imported},\r\n" +
                        $"                    {Tables.Package.SignatureStatus},\r\n" +
                        $"                    {Tables.Package.CertificateStatus}\r\n" +
                        $"                FROM {Tables.Package.TableName}";
            // QueryMultiple runs a single statement here, so only one grid is read. The using
            // disposes the grid reader at method exit, which is why ToList must copy all rows
            // before the list is returned.
            using var result = CurrentConnection.QueryMultiple(query);
            return result.Read<DbPackage>().ToList();
        }

        /// <summary>
        /// Builds the full device type picture: the joined main row plus communication interfaces,
        /// revisions and the wildcard license count. These come from separate result sets of one
        /// batch and are attached to each device type in memory.
        /// </summary>
        public ICollection<DbDeviceType> GetDeviceTypes()
        {
            // Four statements run as one batch and must stay in this order, because the reads
            // below consume the result sets one after another. The LEFT JOINs keep device types
            // that lack a manufacturer, package, classification, license or wildcard entry,
            // leaving those columns null. A device type matched by more than one wildcard row
            // appears once per match. The aliases LicenseSignature, LicenseWildcardAssigned and
            // DeviceRevision exist so Dapper can match those columns to the property names of
            // DbDeviceType and DbDeviceRevision.
            var query = $"\r\n                SELECT \r\n                    d.{Tables.DeviceType.idDeviceType},\r\n\r\n                    d.{Tables.DeviceType.DeviceTypeCode},\r\n                    d.{Tables.DeviceType.DeviceTypeGuid},\r\n                    d.{Tables.DeviceType.DeviceTypeName},\r\n                    d.{Tables.DeviceType.DeviceTypeDate},\r\n                    d.{Tables.DeviceType.DeploymentLocation},\r\n                    d.{Tables.DeviceType.EddFilePath},\r\n\r\n                    m.{Tables.DeviceManufacturer.ManufacturerCode},\r\n                    m.{Tables.DeviceManufacturer.ManufacturerName},\r\n                    m.{Tables.DeviceManufacturer.ManufacturerUrl},\r\n                    m.{Tables.DeviceManufacturer.ManufacturerContact},\r\n\r\n                    c.{Tables.DeviceClassification.DeviceClassificationName},\r\n\r\n                    q.{Tables.Package.PackageVersion},\r\n                    q.{Tables.Package.PackageFileName},\r\n                    q.{Tables.Package.idPackage},\r\n                    q.{Tables.Package.PackageGuid},\r\n                    q.{Tables.Package.PackageVersion},\r\n\r\n                    p.{Tables.Protocol.ProtocolName},\r\n                    p.{Tables.Protocol.IdProtocol},\r\n\r\n                    l.{Tables.LicenseDeviceType.Signature} AS LicenseSignature,\r\n                    l.{Tables.LicenseDeviceType.NotMaintained},\r\n\r\n                    w.{Tables.WildcardLicense.Assigned} AS LicenseWildcardAssigned\r\n                FROM {Tables.DeviceType.TableName} AS d\r\n                LEFT JOIN {Tables.DeviceManufacturer.TableName}   AS m ON m.{Tables.DeviceManufacturer.idManufacturer} = d.{Tables.DeviceType.idManufacturer}\r\n                LEFT JOIN {Tables.Package.TableName}              AS q ON q.{Tables.Package.idPackage} = d.{Tables.DeviceType.idPackage}\r\n                LEFT JOIN {Tables.Protocol.TableName}             AS p on p.{Tables.Protocol.IdProtocol} = m.{Tables.DeviceManufacturer.idProtocol}\r\n                LEFT JOIN {Tables.DeviceClassification.TableName} AS c ON c.{Tables.DeviceClassification.idDeviceClassification} = d.{Tables.DeviceType.idDeviceClassification}\r\n                LEFT JOIN {Tables.LicenseDeviceType.TableName}    AS l ON l.{Tables.LicenseDeviceType.IdLicenseDeviceType} = d.{Tables.DeviceType.idLicenseDeviceType}\r\n                LEFT JOIN {Tables.WildcardLicense.TableName}      AS w ON w.{Tables.WildcardLicense.idDeviceType} = d.{Tables.DeviceType.idDeviceType};\r\n\r\n                SELECT \r\n                    i.{Tables.DeviceType.idDeviceType},\r\n                    p.{Tables.CommunicationProfile.CommunicationProfileName},\r\n                    i.{Tables.CommunicationInterface.Version} \r\n                FROM {Tables.CommunicationInterface.TableName} AS i\r\n                    LEFT JOIN {Tables.CommunicationProfile.TableName} AS p ON p.{Tables.CommunicationProfile.idCommunicationProfile} = i.{Tables.CommunicationInterface.idCommunicationProfile};\r\n\r\n                SELECT \r\n                    {Tables.DeviceType.idDeviceType},\r\n                    {Tables.DeviceTypeRevision.DeviceTypeRevisionCode} AS DeviceRevision\r\n                FROM {Tables.DeviceTypeRevision.TableName};\r\n\r\n                SELECT COUNT({Tables.DeviceType.idDeviceType}) FROM {Tables.WildcardLicense.TableName};";
            using var result = CurrentConnection.QueryMultiple(query);
            // Each Read consumes the next result set, so reading in any other order would map rows
            // onto the wrong class.
            var deviceTypes = result.Read<DbDeviceType>().ToList();
            var dbCommunicationInterface = result.Read<DbCommunicationInterface>().ToList();
            // Groups interface rows by device type id for lookup. For rows with ids 5, 5 and 7,
            // the dictionary holds 5 with two interfaces and 7 with one. The groups hold the same
            // row objects that were just read.
            var dictionaryInterfaces = dbCommunicationInterface.GroupBy(r => r.idDeviceType).ToDictionary(g => g.Key, g => g.AsEnumerable());
            var dbDeviceRevisions = result.Read<DbDeviceRevision>().ToList();
            // Same grouping for revisions; its elements are the very objects that receive a GUID
            // in the loop below.
            var dictionaryRevisions = dbDeviceRevisions.GroupBy(r => r.idDeviceType).ToDictionary(g => g.Key, g => g.AsEnumerable());
            // COUNT always yields exactly one row, which ReadSingle requires. It counts wildcard
            // rows whose device type id is not null, and that same table-wide number is stored on
            // every device type.
            var wildcardLicense = result.ReadSingle<int>();
            foreach (var devicetype in deviceTypes)
            {
                devicetype.LicenseWildcardCount = wildcardLicense;
                // A device type without interface rows keeps its CommunicationInterfaces unset,
                // which is null for a freshly mapped DbDeviceType.
                if (dictionaryInterfaces.TryGetValue(devicetype.idDeviceType, out var dbCommunicationInterfaces))
                    devicetype.CommunicationInterfaces = dbCommunicationInterfaces;
                // A device type without revision rows is skipped from here on and keeps
                // DeviceRevisions null. The wildcard count and interfaces were already set above,
                // so moving them below this check would leave them unset for such device types.
                if (!dictionaryRevisions.TryGetValue(devicetype.idDeviceType, out var revs))
                    continue;
                devicetype.DeviceRevisions = revs;
                // The revision query selects no GUID, so each revision gets its parent's
                // DeviceTypeGuid here. Revision rows whose id matches no device type never receive
                // one.
                foreach (var rev in devicetype.DeviceRevisions)
                {
                    rev.DeviceTypeGuid = devicetype.DeviceTypeGuid;
                }
            }
            return deviceTypes;
        }

        /// <summary>
        /// Returns one DbUip per UIP row, with runtime, assembly and package columns joined in. The
        /// LEFT JOINs keep a UIP whose runtime, assembly or package is missing, with those columns
        /// null.
        /// </summary>
        public ICollection<DbUip> GetUips()
        {
            var query = $"SELECT \r\n" +
                        $"                    a.{Tables.Uip.UipGuid},\r\n" +
                        $"                    a.{Tables.Uip.UipSystemLabel},\r\n" +
                        $"                    a.{Tables.Uip.UipStyle},\r\n" +
                        $"                    a.{Tables.Uip.UipVersion},\r\n" +
                        $"                    a.{Tables.Uip.UipMajorVersion},\r\n" +
                        $"                    a.{Tables.Uip.FdiTechVersion},\r\n" +
                        $"                    a.{Tables.Uip.CpuArchitecture},\r\n" +
                        $"                    a.{Tables.Uip.Restricted},\r\n" +
                        $"                    b.{Tables.Runtime.RuntimeName},\r\n" +
                        $"                    c.{Tables.Assembly.AssemblyName},\r\n" +
                        $"                    c.{Tables.Assembly.AssemblyPublicKeyToken},\r\n" +
                        $"                    c.{Tables.Assembly.AssemblyVersion},\r\n" +
                        $"                    c.{Tables.Assembly.AssemblyMajorVersion},\r\n" +
                        $"                    c.{Tables.Assembly.AssemblyFilePath},\r\n" +
                        $"                    d.{Tables.Package.PackageGuid},\r\n" +
                        $"                    d.{Tables.Package.PackageVersion}\r\n" +
                        $"                FROM {Tables.Uip.TableName} AS a\r\n" +
                        $"                LEFT JOIN {Tables.Runtime.TableName} AS b ON a.{Tables.Uip.idRuntime}=b.{Tables.Runtime.idRuntime}\r\n" +
                        $"                LEFT JOIN {Tables.Assembly.TableName} AS c ON a.{Tables.Uip.idAssembly}=c.{Tables.Assembly.idAssembly}\r\n" +
                        $"                LEFT JOIN {Tables.Package.TableName} AS d ON a.{Tables.Uip.idPackage}=d.{Tables.Package.idPackage};";
            // A plain Query suffices here because the statement produces only one result set.
            return CurrentConnection.Query<DbUip>(query).ToList();
        }

        /// <summary>
        /// Returns every document with its type name and the GUID and version of its package.
        /// Documents without a type or package still appear, with those columns null.
        /// DocumentSource is not selected, so it keeps its default of 0.
        /// </summary>
        public ICollection<DbDocument> GetDocuments()
        {
            var query = "SELECT \r\n" +
                        $"                a.{Tables.Document.DocumentGuid},\r\n" +
                        $"                a.{Tables.Document.DocumentFilePath},\r\n" +
                        $"                b.{Tables.DocumentType.DocumentTypeName},\r\n" +
                        $"                c.{Tables.Package.PackageGuid},\r\n" +
                        $"                c.{Tables.Package.PackageVersion}\r\n" +
                        $"            FROM {Tables.Document.TableName} AS a\r\n" +
                        $"            LEFT JOIN {Tables.DocumentType.TableName} AS b ON a.{Tables.Document.idDocumentType}= b.{Tables.DocumentType.idDocumentType}\r\n" +
                        $"            LEFT JOIN {Tables.Package.TableName} AS c ON a.{Tables.Document.idPackage}=c.{Tables.Package.idPackage};";
            return CurrentConnection.Query<DbDocument>(query).ToList();
        }

        /// <summary>
        /// Returns all name and value pairs from the option table, unfiltered and in the order the
        /// database yields them; duplicate names are not merged.
        /// </summary>
        public ICollection<DbOption> GetOptions()
        {
            var query = "\r\n                SELECT \r\n" +
                        $"                    {Tables.Option.OptionName},\r\n" +
                        $"                    {Tables.Option.OptionValue}\r\n" +
                        $"                FROM  {Tables.Option.TableName};";
            return CurrentConnection.Query<DbOption>(query).ToList();
        }

        /// <summary>
        /// Runs three independent queries and stores their results as lists in one DbLicenses. Each
        /// list is empty, not null, when its table has no rows.
        /// </summary>
        public DbLicenses GetLicenses()
        {
            var dbLicenses = new DbLicenses();
            var query = $"SELECT \r\n" +
                        $"                {Tables.License.Version},\r\n" +
                        $"                {Tables.License.Published},\r\n" +
                        $"                {Tables.License.Imported}\r\n" +
                        $"            FROM {Tables.License.TableName};";
            var licenses = CurrentConnection.Query<DbLicense>(query);
            dbLicenses.Licenses = licenses.ToList();
            // Device type license rows carry the manufacturer code and protocol of their license
            // manufacturer through a LEFT JOIN. idLicenseDeviceType and idLicenseManufacturer are
            // not selected, so they stay null.
            query = $"SELECT \r\n" +
                    $"                a.{Tables.LicenseDeviceType.DeviceTypeCode},\r\n" +
                    $"                a.{Tables.LicenseDeviceType.Published},\r\n" +
                    $"                a.{Tables.LicenseDeviceType.NotMaintained},\r\n" +
                    $"                a.{Tables.LicenseDeviceType.DeviceTypeName},\r\n" +
                    $"                a.{Tables.LicenseDeviceType.DeviceClassification},\r\n" +
                    $"                a.{Tables.LicenseDeviceType.Signature},\r\n" +
                    $"                b.{Tables.LicenseManufacturer.ManufacturerCode},\r\n" +
                    $"                b.{Tables.LicenseManufacturer.IdProtocol}\r\n" +
                    $"            FROM {Tables.LicenseDeviceType.TableName} AS a\r\n" +
                    $"            LEFT JOIN {Tables.LicenseManufacturer.TableName} AS b ON a.{Tables.LicenseDeviceType.IdLicenseManufacturer}=b.{Tables.LicenseManufacturer.idLicenseManufacturer};";
            var licenseDeviceTypes = CurrentConnection.Query<DbLicenseDeviceType>(query);
            dbLicenses.LicenseDeviceTypes = licenseDeviceTypes.ToList();
            // Reading the manufacturer table on its own returns every manufacturer, including any
            // that no device type license references.
            query = $"SELECT \r\n" +
                    $"            {Tables.LicenseManufacturer.ManufacturerCode},\r\n" +
                    $"            {Tables.LicenseManufacturer.ManufacturerName},\r\n" +
                    $"            {Tables.LicenseManufacturer.IdProtocol}\r\n" +
                    $"            FROM {Tables.LicenseManufacturer.TableName};";
            var licenseManufacturer = CurrentConnection.Query<DbLicenseManufacturer>(query);
            dbLicenses.LicenseManufacturers = licenseManufacturer.ToList();
            return dbLicenses;
        }

        /// <summary>
        /// Returns the wildcard license together with its device type GUID, or null when the
        /// wildcard table is empty.
        /// </summary>
        public DbWildcardLicense GetWilcardLicense()
        {
            var query = "SELECT \r\n" +
                        $"                {Tables.WildcardLicense.idDeviceType},\r\n" +
                        $"                {Tables.WildcardLicense.Assigned}\r\n" +
                        $"            FROM {Tables.WildcardLicense.TableName}";
            // All wildcard rows are read, but only the first one is used below.
            var result = CurrentConnection.Query<DbWildcardLicense>(query).ToArray();
            if (result.Any())
            {
                var devicetypeid = result[0].idDeviceType;
                var deviceTypeQuery = $"SELECT {Tables.DeviceType.DeviceTypeGuid}\r\n" +
                                      $"                    FROM {Tables.DeviceType.TableName}\r\n" +
                                      $"                    WHERE {Tables.DeviceType.idDeviceType} = @deviceTypeId";
                // The id goes in as the Dapper parameter @deviceTypeId rather than being pasted
                // into the SQL text. Indexing [0] requires a device type with that id to exist;
                // with none, the array is empty and the access throws IndexOutOfRangeException.
                var deviceType = CurrentConnection.Query<DbDeviceType>(deviceTypeQuery, new { deviceTypeId = devicetypeid }).ToArray();
                // A new object is built instead of returning result[0], so the GUID from the
                // second query sits next to the stored id and assignment date.
                return new DbWildcardLicense()
                {
                    idDeviceType = devicetypeid,
                    Assigned = result[0].Assigned,
                    DeviceTypeGuid = deviceType[0].DeviceTypeGuid
                };
            }
            return null;
        }
    }
}
