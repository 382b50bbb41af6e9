/*
 * Runs SELECT-only queries against a SQLite database through Dapper to read device types,
 * translations, Uip records and options. Each public method opens its own connection through
 * NewConnection and disposes it before returning. The connection string is rebuilt from the
 * injected settings on every call. Batched lookups read their result sets in the same order as the
 * SELECTs, then attach the child rows to the parent objects in memory. The service container is
 * used only by GetDeviceTypes, for the host application setting that decides whether unlicensed
 * device types are hidden.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.ManagerData.Queries;
using ZenbeFen.Infrastructure.LightInject;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;


namespace ZenbeFen.FdiDtm.ManagerData
{
    /// <summary>
    /// Holds no state besides the three injected references and caches no results, so every call
    /// reaches the database.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Design bigger is an option to ease CRUD.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Design bigger is an option to ease CRUD.")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "Some 'names' are made up from several words/syllables.")]
    internal class DbEngine : IDbEngine
    {
        /// <summary>
        /// Matches the format that DatabaseConnectionStringProvider writes into every connection
        /// string, so timestamps stored by SQLite and DateTime values read back use the same text
        /// form.
        /// </summary>
        internal const SQLiteDateFormats SqlDatabaseDateTimeFormat = SQLiteDateFormats.ISO8601; // SQLite '@CURRENT_TIMESTAMP' is compatible with this setting.

        public DbEngine([Inject] IServiceContainer ioc, [Inject]IDbEngineSettings settings, [Inject]IDbLogger logger)
        {
            Settings = settings;
            Logger = logger;
            _IoC = ioc;
        }

        /// <summary>
        /// Read again by each NewConnection call; the path, read-only flag and password choice are
        /// never copied into this class.
        /// </summary>
        public IDbEngineSettings Settings { get; private set; }

        public IDbLogger Logger { get; private set; }

        /// <summary>
        /// Used only to fetch ProductSettings in GetDeviceTypes.
        /// </summary>
        private IServiceContainer _IoC { get; }


        /// <summary>
        /// Without a language, every culture's text for the key comes back, and a key with no texts
        /// still yields one row with null Culture and Text because of the LEFT JOIN. With a
        /// language, the WHERE test on the joined table drops such empty rows and keeps only that
        /// culture and en-US; for example, key texts in de-DE, en-US and fr-FR with language de-DE
        /// give two rows.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "Static SQL actually.")]
        public IEnumerable<DbTranslation> GetTranslations(string key, string language = null)
        {
            using (var db = NewConnection())
            {
                string where = string.Empty;
                object parameters = new { Key = key };
                // Only this fixed fragment is spliced into the SQL; the language value itself is
                // bound as @Language, so the parameter object is replaced to carry Language
                // alongside Key.
                if (language != null)
                {
                    where = " AND (t.Culture = @Language OR t.Culture = \"en-US\")";
                    parameters = new { Key = key, Language = language };
                }

                string sql = $@"
                        SELECT
                            k.idTranslationKey,
                            t.Culture,
                            t.Text
                        FROM TranslationKey AS k
                        LEFT JOIN TranslationText AS t ON t.idTranslationKey = k.idTranslationKey
                        WHERE k.Key = @Key{where};";

                // Dapper's Query buffers rows by default, so the sequence is fully read before the
                // using block disposes the connection.
                return db.Query<DbTranslation>(sql, parameters);
            }
        }

        /// <summary>
        /// Returns null when no Uip row has the GUID; the assembly and runtime columns come back
        /// null when their LEFT JOINs find no match.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "Design fix for CA2100 is not yet defined.")]
        public DbUipInformation GetUipInformation(Guid uipId)
        {
            using (var db = NewConnection())
            {
                string sql = @"
                        SELECT 
                            u.idUip,
                            u.UipGuid,
                            u.UipSystemLabel,
                            u.UipStyle,
                            u.Restricted,
                            a.idAssembly,
                            a.AssemblyFilePath,
                            r.RuntimeName
                        FROM Uip AS u
                        LEFT JOIN Assembly AS a ON a.idAssembly = u.idAssembly
                        LEFT JOIN Runtime AS r ON r.idRuntime = u.idRuntime
                        WHERE u.UipGuid = @UipGuid;";

                // The GUID is written in D format and upper-cased with the invariant culture, e.g.
                // 0f8fad5b-d9cb-469f-a165-70867728950e becomes
                // 0F8FAD5B-D9CB-469F-A165-70867728950E; under SQLite's default binary collation
                // only that exact spelling matches the stored text.
                using (var results = db.QueryMultiple(sql, new { UipGuid = uipId.ToString().ToUpper(CultureInfo.InvariantCulture) }))
                {
                    return results.Read<DbUipInformation>().FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Runs four statements in one batch: device types, every communication interface, every
        /// revision and the wildcard license count, then joins them in memory by idDeviceType.
        /// Unlike GetDeviceType, this query does not select FdiTechVersion, so it stays null on
        /// these results.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "Design fix for CA2100 is not yet defined.")]
        public IEnumerable<DbDeviceType> GetDeviceTypes()
        {
            // With no host application configured, only device types that have a license signature
            // or an assigned wildcard license are listed. With one configured, the filter is an
            // empty string and every device type is returned.
            string filterRestrictedDevices = string.IsNullOrEmpty(_IoC.GetInstance<ProductSettings>().HostApplication) ?
                "WHERE l.Signature IS NOT NULL OR w.Assigned IS NOT NULL" : "";

            using (var db = NewConnection())
            {
                string sql = $@"
                        SELECT 
                            d.idDeviceType,
                            m.ManufacturerCode,
                            m.ManufacturerName,
                            m.ManufacturerContact,
                            m.ManufacturerUrl,
                            d.DeviceTypeCode,
                            d.DeviceTypeGuid,
                            d.DeviceTypeName,
                            d.DeviceTypeDate,
                            c.DeviceClassificationName,
                            d.DeploymentLocation,
                            d.EddFilePath,
                            q.PackageVersion,
                            q.PackageFileName,
                            p.ProtocolName,
                            l.Signature AS LicenseSignature,
                            l.NotMaintained,
                            w.Assigned AS LicenseWildcardAssigned
                        FROM DeviceType AS d
                        LEFT JOIN DeviceManufacturer AS m ON m.idManufacturer = d.idManufacturer
                        LEFT JOIN Package AS q ON q.idPackage = d.idPackage
                        LEFT JOIN Protocol AS p on p.idProtocol = m.idProtocol
                        LEFT JOIN DeviceClassification AS c ON c.idDeviceClassification = d.idDeviceClassification
                        LEFT JOIN LicenseDeviceType AS l ON l.idLicenseDeviceType = d.idLicenseDeviceType
                        LEFT JOIN WildcardLicense AS w ON w.idDeviceType = d.idDeviceType
                        {filterRestrictedDevices};

                        SELECT 
                            i.idDeviceType,
                            p.CommunicationProfileName AS Name,
                            i.Version 
                        FROM CommunicationInterface AS i
                        LEFT JOIN CommunicationProfile AS p ON p.idCommunicationProfile = i.idCommunicationProfile;

                        SELECT 
                            idDeviceType,
                            DeviceTypeRevision AS DeviceRevision
                        FROM DeviceTypeRevision;

                        SELECT COUNT(idDeviceType) FROM WildcardLicense;";

                // The Read calls below must follow the SELECT order in the batch, because
                // QueryMultiple hands out result sets one after another.
                using (var results = db.QueryMultiple(sql))
                {
                    var deviceTypes = results.Read<DbDeviceType>().ToList();

                    // Interfaces and revisions are loaded for all device types, including any
                    // removed by the filter, and grouped by idDeviceType; groups for types that
                    // are not in the list are simply never looked up.
                    var interfaces = results.Read<DbCommunicationInterface>().GroupBy(r => r.idDeviceType).ToDictionary(g => g.Key, g => g.AsEnumerable());
                    var revisions = results.Read<DbDeviceRevision>().GroupBy(r => r.idDeviceType).ToDictionary(g => g.Key, g => g.AsEnumerable());

                    // COUNT always returns exactly one row, which ReadSingle requires. The count
                    // covers the whole WildcardLicense table, so every device type gets the same
                    // number, e.g. 3 for a table of three rows.
                    int wildcardLicenseCount = results.ReadSingle<int>();
                    foreach (var deviceType in deviceTypes)
                    {
                        deviceType.LicenseWildcardCount = wildcardLicenseCount;

                        IEnumerable<DbCommunicationInterface> deviceInterfaces;
                        // A device type without interface or revision rows keeps a null collection
                        // here rather than an empty one.
                        if (interfaces.TryGetValue(deviceType.idDeviceType, out deviceInterfaces))
                        {
                            deviceType.CommunicationInterfaces = deviceInterfaces;
                        }

                        IEnumerable<DbDeviceRevision> deviceRevisions;
                        if (revisions.TryGetValue(deviceType.idDeviceType, out deviceRevisions))
                        {
                            deviceType.DeviceRevisions = deviceRevisions;
                        }
                    }

                    return deviceTypes;
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException from Single when no device type has the GUID, instead
        /// of returning null as GetUipInformation does. LIMIT 1 keeps Single from failing when
        /// several rows match.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:ReviewSQLQueriesForSecurityVulnerabilities", Justification = "Design fix for CA2100 is not yet defined.")]
        public DbDeviceType GetDeviceType(Guid identifier)
        {
            using (var db = NewConnection())
            {
                string sql = @"
                        SELECT 
                            d.idDeviceType,
                            m.ManufacturerCode,
                            m.ManufacturerName,
                            m.ManufacturerContact,
                            m.ManufacturerUrl,
                            d.DeviceTypeCode,
                            d.DeviceTypeGuid,
                            d.DeviceTypeName,
                            d.DeviceTypeDate,
                            c.DeviceClassificationName,
                            d.DeploymentLocation,
                            d.EddFilePath,
                            q.PackageVersion,
                            q.FdiTechVersion,
                            q.PackageFileName,
                            p.ProtocolName,
                            l.Signature AS LicenseSignature,
                            l.NotMaintained,
                            w.Assigned AS LicenseWildcardAssigned
                        FROM DeviceType AS d
                        LEFT JOIN DeviceManufacturer AS m ON m.idManufacturer = d.idManufacturer
                        LEFT JOIN Package AS q ON q.idPackage = d.idPackage
                        LEFT JOIN Protocol AS p on p.idProtocol = m.idProtocol
                        LEFT JOIN DeviceClassification AS c ON c.idDeviceClassification = d.idDeviceClassification
                        LEFT JOIN LicenseDeviceType AS l ON l.idLicenseDeviceType = d.idLicenseDeviceType
                        LEFT JOIN WildcardLicense AS w ON w.idDeviceType = d.idDeviceType
                        WHERE d.DeviceTypeGuid = @DeviceTypeIdentifier
                        LIMIT 1;

                        SELECT 
                            p.CommunicationProfileName AS Name,
                            i.Version 
                        FROM CommunicationInterface AS i
                        LEFT JOIN CommunicationProfile AS p ON p.idCommunicationProfile = i.idCommunicationProfile
                        LEFT JOIN DeviceType AS d ON d.idDeviceType = i.idDeviceType
                        WHERE d.DeviceTypeGuid = @DeviceTypeIdentifier;

                        SELECT 
                            r.DeviceTypeRevision AS DeviceRevision
                        FROM DeviceTypeRevision AS r
                        LEFT JOIN DeviceType AS d ON d.idDeviceType = r.idDeviceType
                        WHERE d.DeviceTypeGuid = @DeviceTypeIdentifier;

                        SELECT COUNT(idDeviceType) FROM WildcardLicense;";

                // Uses the same upper-cased D-format GUID text as GetUipInformation, bound once
                // and shared by the three filtered statements.
                using (var results = db.QueryMultiple(sql, new { DeviceTypeIdentifier = identifier.ToString().ToUpper(CultureInfo.InvariantCulture) }))
                {
                    var deviceType = results.Read<DbDeviceType>().Single();
                    // The child statements select no idDeviceType, so those properties stay 0
                    // here. The lists are empty, never null, when no rows match.
                    deviceType.CommunicationInterfaces = results.Read<DbCommunicationInterface>().ToList();
                    deviceType.DeviceRevisions = results.Read<DbDeviceRevision>().ToList();
                    // This is the same table-wide wildcard count that GetDeviceTypes assigns to
                    // every device type.
                    deviceType.LicenseWildcardCount = results.ReadSingle<int>();
                    return deviceType;
                }
            }
        }

        /// <summary>
        /// Loads the whole Option table into a case-sensitive name-to-value dictionary.
        /// ToDictionary throws ArgumentException when two rows share a name and
        /// ArgumentNullException when a name is null.
        /// </summary>
        public Dictionary<string, string> GetOptions()
        {
            using (var db = NewConnection())
            {
                string sql = @"
                        SELECT 
                            o.OptionName,
                            o.OptionValue
                        FROM Option AS o;";

                return db.Query<DbOption>(sql)
                    .ToDictionary(x => x.OptionName, x => x.OptionValue);
            }
        }

        /// <summary>
        /// Builds the connection string from the current settings and returns the connection
        /// already opened. The caller owns it and must dispose it, as each method does with using.
        /// Opening fails when the database file is absent, because the provider sets FailIfMissing.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        private SQLiteConnection NewConnection()
        {
            string connectionString = DatabaseConnectionStringProvider.GetConnectionString(Settings.ReadOnly, Settings.UsePassword, Settings.DatabasePath);

            return new SQLiteConnection(connectionString).OpenAndReturn();
        }
    }
}
