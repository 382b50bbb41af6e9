/*
 * Reads device types, UIP information, translations, options and documents from a SQLite database
 * through Dapper. Each query method opens its own connection through NewConnection, whose
 * connection string is built from the injected settings at that moment. It runs one or more SQL
 * statements, maps the rows by column name onto the Db query classes and disposes the connection
 * before returning. All methods except GetDocuments hold one static lock for the whole query, so
 * queries from every DbEngine instance run one at a time. GUID arguments are sent as uppercase
 * invariant strings, and multi-statement batches are read back in statement order before child
 * rows are attached to their device types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data.SQLite;
using ZenbeFen.FdiDtm.Data.Queries;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.Infrastructure;
using ZenbeFen.Infrastructure.LightInject;
using Dapper;

namespace ZenbeFen.FdiDtm.Data
{
    internal class DbEngine : IDbEngine
    {
        /// <summary>
        /// Static, so one lock is shared by every DbEngine instance; it is held from opening the
        /// connection until the mapped results are returned.
        /// </summary>
        private static readonly object SyncObject = new object();
        /// <summary>
        /// Names the System.Data.SQLite JulianDay format, which represents dates as Julian day
        /// numbers.
        /// </summary>
        internal const SQLiteDateFormats SqlDatabaseDateTimeFormat = SQLiteDateFormats.JulianDay;

        /// <summary>
        /// Only stores the injected services; no connection is opened here, and Settings is read
        /// again each time NewConnection runs.
        /// </summary>
        public DbEngine([Inject] IServiceContainer ioc, [Inject] IDbEngineSettings settings, [Inject] IDbLogger logger)
        {
            Settings = settings;
            Logger = logger;
            IoC = ioc;
        }

        private IServiceContainer IoC { get; }

        public IDbEngineSettings Settings { get; private set; }

        public IDbLogger Logger { get; private set; }

        /// <summary>
        /// Returns the translation rows of a key: with no language, rows of every culture; with a
        /// language, only rows of that culture or en-US. Because of the LEFT JOIN, a key without
        /// texts yields one row with null Culture and Text when no language is given, and an
        /// unknown key yields no rows.
        /// </summary>
        public IEnumerable<DbTranslation> GetTranslations(string key, string language = null)
        {
            lock (SyncObject)
            {
                using (var Connection = NewConnection())
                {
                    var Condition = string.Empty;
                    object Obj = new { Key = key };
                    if (language != null)
                    {
                        // The language goes in as the @Language parameter, and only this fixed
                        // text is spliced into the SQL; with language "de-DE" the result holds the
                        // de-DE and en-US rows of the key.
                        Condition = " AND (t.Culture = @Language OR t.Culture = 'en-US')";
                        Obj = new { Key = key, Language = language };
                    }
                    // string.Format puts the optional condition just before the closing semicolon;
                    // with no language it inserts nothing.
                    var Sql = string.Format(@"
                        SELECT
                            k.idTranslationKey,
                            t.Culture,
                            t.Text
                        FROM TranslationKey AS k
                        LEFT JOIN TranslationText AS t ON t.idTranslationKey = k.idTranslationKey
                        WHERE k.Key = @Key{0};", Condition);
                    // Dapper's Query buffers by default, so the rows are read into a list before
                    // the connection is disposed at the end of the using block.
                    var Result = Connection.Query<DbTranslation>(Sql, Obj);
                    return Result;
                }
            }
        }

        /// <summary>
        /// Returns every UIP row with the given GUID, along with its assembly file path and runtime
        /// name; the LEFT JOINs keep a UIP whose assembly or runtime row is missing.
        /// </summary>
        public IEnumerable<DbUipInformation> GetDbUipsInformation(Guid uipId)
        {
            lock (SyncObject)
            {
                using (var Connection = NewConnection())
                {
                    var Sql = @"
                        SELECT 
                            u.idUip,
                            u.UipGuid,
                            u.UipSystemLabel,
                            u.UipStyle,
                            u.Restricted,
                            u.UipVersion,
                            a.idAssembly,
                            a.AssemblyFilePath,
                            r.RuntimeName
                        FROM Uip AS u
                        LEFT JOIN Assembly AS a ON a.idAssembly = u.idAssembly
                        LEFT JOIN Runtime AS r ON r.idRuntime = u.idRuntime
                        WHERE u.UipGuid = @UipGuid;";

                    // Guid.ToString gives lowercase hex digits with hyphens, so the letters a to f
                    // are turned into A to F with the invariant culture before matching UipGuid.
                    using (var multi = Connection.QueryMultiple(Sql, new { UipGuid = uipId.ToString().ToUpper(CultureInfo.InvariantCulture) }))
                    {
                        // GridReader.Read buffers by default, so the rows are materialized before
                        // the reader and the connection are disposed.
                        var Uip = multi.Read<DbUipInformation>();
                        return Uip;
                    }
                }
            }
        }

        /// <summary>
        /// Loads every device type with three statements in one batch: the device types with their
        /// manufacturer, package, protocol and classification columns, then all communication
        /// interfaces and all revisions, which are grouped by idDeviceType and attached in memory.
        /// FdiTechVersion, idPackage and Documents are not read here and keep their defaults.
        /// </summary>
        public IEnumerable<DbDeviceType> GetDeviceTypes()
        {
            lock (SyncObject)
            {
                // Empty, so the first statement has no WHERE clause and returns all device types.
                const string Condition = "";
                using (var Connection = NewConnection())
                {
                    var Sql = @"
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
                            p.ProtocolName
                        FROM DeviceType AS d
                        LEFT JOIN DeviceManufacturer AS m ON m.idManufacturer = d.idManufacturer
                        LEFT JOIN Package AS q ON q.idPackage = d.idPackage
                        LEFT JOIN Protocol AS p on p.idProtocol = m.idProtocol
                        LEFT JOIN DeviceClassification AS c ON c.idDeviceClassification = d.idDeviceClassification
                        " + Condition + @";

                        SELECT 
                            i.idDeviceType,
                            p.CommunicationProfileName AS Name,
                            i.Version 
                        FROM CommunicationInterface AS i
                        LEFT JOIN CommunicationProfile AS p ON p.idCommunicationProfile = i.idCommunicationProfile;

                        SELECT 
                            idDeviceType,
                            DeviceTypeRevision AS DeviceRevision
                        FROM DeviceTypeRevision;";

                    // The three result sets must be read in the order of the statements; a
                    // GridReader cannot go back to an earlier one.
                    using (var multi = Connection.QueryMultiple(Sql))
                    {
                        var deviceTypes = multi.Read<DbDeviceType>().ToList();

                        // Grouped by idDeviceType into a dictionary so each device type finds its
                        // rows with one lookup; groups whose id belongs to no device type are
                        // never used.
                        var communicationInterfaces = multi.Read<DbCommunicationInterface>()
                                                          .GroupBy(r => r.idDeviceType)
                                                          .ToDictionary(g => g.Key, g => g.AsEnumerable());

                        var deviceRevisions = multi.Read<DbDeviceRevision>().GroupBy(r => r.idDeviceType).ToDictionary(g => g.Key, g => g.AsEnumerable());

                        foreach (var deviceType in deviceTypes)
                        {
                            // A device type without interface or revision rows keeps null for that
                            // property rather than an empty sequence.
                            if (communicationInterfaces.TryGetValue(deviceType.idDeviceType, out var Interfaces))
                            {
                                deviceType.CommunicationInterfaces = Interfaces;
                            }

                            if (deviceRevisions.TryGetValue(deviceType.idDeviceType, out var Revisions))
                            {
                                deviceType.DeviceRevisions = Revisions;
                            }
                        }
                        return deviceTypes;
                    }

                }
            }
        }

        /// <summary>
        /// Loads one device type by GUID with four statements sharing one parameter: the device
        /// type row, its communication interfaces, its revisions, and the documents of its package,
        /// matched through idPackage.
        /// </summary>
        public DbDeviceType GetDeviceType(Guid identifier)
        {
            lock (SyncObject)
            {
                using (var Connection = NewConnection())
                {
                    var Sql = @"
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
                            d.idPackage
                        FROM DeviceType AS d
                        LEFT JOIN DeviceManufacturer AS m ON m.idManufacturer = d.idManufacturer
                        LEFT JOIN Package AS q ON q.idPackage = d.idPackage
                        LEFT JOIN Protocol AS p on p.idProtocol = m.idProtocol
                        LEFT JOIN DeviceClassification AS c ON c.idDeviceClassification = d.idDeviceClassification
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

                        SELECT
                            d.idDocument,
                            d.idPackage,
                            d.idDocumentType,
                            d.DocumentGuid,
                            d.DocumentFilePath,
                            d.DocumentSource
                        FROM Document as d 
                        LEFT JOIN DeviceType as dt ON d.idPackage = dt.idPackage
                        WHERE dt.DeviceTypeGuid = @DeviceTypeIdentifier 
                        ";
                    // The same uppercase GUID string serves all four statements.
                    var Param = new { DeviceTypeIdentifier = identifier.ToString().ToUpper(CultureInfo.InvariantCulture) };

                    using (var multi = Connection.QueryMultiple(Sql, Param))
                    {
                        // LIMIT 1 allows at most one row; Single throws InvalidOperationException
                        // when the GUID matches no device type.
                        var deviceType = multi.Read<DbDeviceType>().Single();

                        // These lists are empty, not null, when no rows match, unlike the
                        // properties left unset in GetDeviceTypes.
                        var communicationInterfaces = multi.Read<DbCommunicationInterface>().ToList();

                        var deviceRevisions = multi.Read<DbDeviceRevision>().ToList();

                        deviceType.CommunicationInterfaces = communicationInterfaces;

                        deviceType.DeviceRevisions = deviceRevisions;

                        // Read last because the document statement is the fourth in the batch.
                        deviceType.Documents = multi.Read<DbDocument>().ToList();

                        return deviceType;
                    }

                }
            }
        }

        /// <summary>
        /// Returns the SupportedUip row for the pair of GUIDs, or null when none matches. The
        /// condition on u.UipGuid in the WHERE clause drops device types with no matching
        /// SupportedUip row, so the LEFT JOIN returns only matched pairs.
        /// </summary>
        public DbSupportedUip GetSupportedUip(Guid deviceTypeGuid, Guid uipGuid)
        {
            lock (SyncObject)
            {
                using (var Connection = NewConnection())
                {
                    var Sql = @"
                        SELECT
                            d.idDeviceType,
                            u.UipGuid,
                            u.Name,
                            u.Optional,
                            u.Version
                        FROM DeviceType AS d
                        LEFT JOIN SupportedUip AS u ON d.idDeviceType = u.idDeviceType
                        WHERE d.DeviceTypeGuid = @DeviceTypeGuid and u.UipGuid = @UipGuid;";

                    var DeviceTypeGuidStr = deviceTypeGuid.ToString().ToUpper(CultureInfo.InvariantCulture);

                    var UipGuidStr = uipGuid.ToString().ToUpper(CultureInfo.InvariantCulture);
                    var Param = new { DeviceTypeGuid = DeviceTypeGuidStr, UipGuid = UipGuidStr };

                    using (var multi = Connection.QueryMultiple(Sql, Param))
                    {
                        // FirstOrDefault takes the first of several matching rows and gives null
                        // when there are none.
                        var supporteduip = multi.Read<DbSupportedUip>()
                                                .FirstOrDefault();
                        return supporteduip;
                    }

                }
            }
        }

        /// <summary>
        /// Returns all options as a name-to-value dictionary; ToDictionary throws ArgumentException
        /// when two rows share an OptionName and ArgumentNullException when a name is null.
        /// </summary>
        public Dictionary<string, string> GetOptions()
        {
            lock (SyncObject)
            {
                using (var Connection = NewConnection())
                {
                    var Sql = @"
                        SELECT 
                            o.OptionName,
                            o.OptionValue
                        FROM Option AS o;";
                    var Result = Connection.Query<DbOption>(Sql).ToDictionary(x => x.OptionName, x => x.OptionValue);
                    return Result;
                }
            }
        }

        /// <summary>
        /// Returns the documents of one package. Unlike the other queries it runs without taking
        /// SyncObject; SELECT * is mapped by column name, and Dapper ignores columns with no
        /// matching DbDocument property.
        /// </summary>
        public IEnumerable<DbDocument> GetDocuments(int idPackage)
        {
            using (var Connection = NewConnection())
            {
                var Sql = "SELECT * FROM Document WHERE idPackage = @IdPackage";
                var IdPackageObj = new { IdPackage = idPackage };
                using (var multi = Connection.QueryMultiple(Sql, IdPackageObj))
                {
                    var Result = multi.Read<DbDocument>().ToList();

                    return Result;
                }
            }
        }

        /// <summary>
        /// Builds the connection string from the read-only flag, password flag and path in Settings
        /// on every call and returns the opened connection, which the caller owns and must dispose.
        /// </summary>
        private SQLiteConnection NewConnection()
        {
            return new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(Settings.ReadOnly,Settings.UsePassword, Settings.DatabasePath)).OpenAndReturn();
        }
    }
}
