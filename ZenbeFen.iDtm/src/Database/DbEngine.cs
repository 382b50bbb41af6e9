/*
 * Reads and writes a SQLite catalogue of device packages, device types, UIPs with their
 * assemblies, documents and name/value options through Dapper, always on an open connection the
 * caller passes in. Public methods report through a bool result and an out error string and catch
 * exceptions instead of throwing; only some also log through the ParserLogger. Generated row ids
 * are never taken from an insert itself but read back by a follow-up query, either a lookup by
 * natural key or, for assemblies, a before/after diff of all ids. AddDeviceType chains the private
 * lookups and inserts in a fixed order: manufacturer, classification, package, device type, then
 * interfaces, revisions and supported UIPs. The class opens no transaction itself, so a multi-step
 * insert or delete that stops part way keeps the statements already run unless the caller wraps
 * the call in one. NewConnection is the static entry point that opens such a connection from
 * settings.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.iDtm.Database.DbTypes;
using ZenbeFen.iDtm.PackageManagement;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace ZenbeFen.iDtm.Database
{
    /// <summary>
    /// Holds no state besides the logger, so one instance can serve any number of connections;
    /// every call gets its connection as a parameter and neither opens nor disposes it.
    /// </summary>
    public sealed class DbEngine
    {
        /// <summary>
        /// Sentinel placed in id out parameters before a lookup runs and left there when no row
        /// matches, so callers test the id against it as well as the bool result. AddUipInformation
        /// also stores it as idRuntime when the runtime name is not recognised.
        /// </summary>
        public const int UnknownId = -1;

        /// <summary>
        /// Used only inside catch blocks, and only by some methods; the others report failures
        /// solely through their out error string, so nothing is logged for them.
        /// </summary>
        private ParserLogger Logger { get; }

        /// <summary>
        /// The logger is stored as given without a null check; it is first used when an exception
        /// reaches one of the logging catch blocks.
        /// </summary>
        public DbEngine(ParserLogger logger)
        {
            Logger   = logger;
        }


        /// <summary>
        /// Finds one UIP by its guid together with an exact version string, joining in its assembly
        /// file path and runtime name. A missing match is not a failure: the method returns true
        /// with dbUipInformation still null, so callers must check both. LEFT JOINs mean a UIP
        /// whose assembly or runtime row is missing still comes back, with those two columns null.
        /// </summary>
        public bool GetUipInformationWithSpecificVersion(SQLiteConnection connection, string uipGuid, string uipVersion, out DbUipInformation dbUipInformation, out string error)
        {
            // All out values get their defaults before the try, so on a caught exception the
            // caller receives false, a null result and the exception message.
            bool success = false;
            dbUipInformation = null;
            error = null;

            try
            {
                // FdiTechVersion and CpuArchitecture are not selected here, so those properties of
                // the returned object keep their defaults; use GetUipInformation when they are
                // needed.
                string query = @"
                    SELECT
                        u.idUip,
                        u.UipGuid,
                        u.UipSystemLabel,
                        u.UipStyle,
                        u.UipVersion,
                        u.Restricted,
                        u.idRuntime,
                        u.idAssembly,
                        u.idPackage,
                        a.AssemblyFilePath,
                        r.RuntimeName
                    FROM Uip AS u
                    LEFT JOIN Assembly AS a ON a.idAssembly = u.idAssembly
                    LEFT JOIN Runtime AS r ON r.idRuntime = u.idRuntime
                    WHERE u.UipGuid = @UipGuid AND u.UipVersion = @UipVersion;";
                var queryParameters = new { UipGuid = uipGuid, UipVersion = uipVersion };

                // QueryMultiple is used for a single statement; the first Read consumes its only
                // result set and the using block disposes the grid reader.
                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    // FirstOrDefault yields null on no rows and silently takes the first row when
                    // several match, instead of failing as Single would.
                    dbUipInformation = reader
                       .Read<DbUipInformation>()
                       .FirstOrDefault();

                    success = true;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Finds a UIP by its guid within the package of a given device type, linking Uip to
        /// DeviceType through their shared idPackage. Because the WHERE clause tests
        /// d.DeviceTypeGuid, UIPs with no matching DeviceType row are dropped even though the join
        /// is a LEFT JOIN. The device type guid is compared exactly as passed, with no upper-casing
        /// here.
        /// </summary>
        public bool GetUipInformation(SQLiteConnection connection, string uipGuid, string deviceTypeGuid, out DbUipInformation dbUipInformation, out string error)
        {
            bool success = false;
            dbUipInformation    = null;
            error               = null;

            try
            {
                // Selects the same fields as the version-specific lookup plus FdiTechVersion,
                // CpuArchitecture and the DeviceTypeGuid, so RemoveUip can read the three foreign
                // keys it needs from the result.
                string query = @"
                    SELECT
                        u.idUip,
                        u.UipGuid,
                        u.UipSystemLabel,
                        u.UipStyle,
                        u.UipVersion,
                        u.FdiTechVersion,
                        u.CpuArchitecture,
                        u.Restricted,
                        u.idRuntime,
                        u.idAssembly,
                        u.idPackage,
                        a.AssemblyFilePath,
                        r.RuntimeName,
                        d.DeviceTypeGuid
                    FROM Uip AS u
                    LEFT JOIN Assembly AS a ON a.idAssembly = u.idAssembly
                    LEFT JOIN Runtime AS r ON r.idRuntime = u.idRuntime
                    LEFT JOIN DeviceType AS d ON d.idPackage = u.idPackage
                    WHERE u.UipGuid = @UipGuid AND d.DeviceTypeGuid = @DeviceTypeGuid;";
                var queryParameters = new { UipGuid = uipGuid, DeviceTypeGuid = deviceTypeGuid };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    // No match gives true with a null result; RemoveUip relies on this call and
                    // fails later through the null.
                    dbUipInformation = reader
                       .Read<DbUipInformation>()
                       .FirstOrDefault();

                    success = true;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Lists every UIP attached to the package of a device type. The list starts empty before
        /// the try, so both "no UIPs" and a caught exception hand the caller an empty list; only
        /// the bool tells them apart.
        /// </summary>
        public bool GetUipsForDeviceType(SQLiteConnection connection, string deviceTypeGuid, out List<DbUipInformation> uipList, out string error)
        {
            error   = null;
            uipList = new List<DbUipInformation>();

            bool success;

            try
            {
                // Unlike the single-UIP lookups this selects UipMajorVersion and Information but
                // no assembly path or runtime name, so those properties stay at their defaults in
                // the returned objects.
                string query = @"
                SELECT
                    u.idUip,
                    u.UipGuid,
                    u.UipSystemLabel,
                    u.UipStyle,
                    u.UipVersion,
                    u.UipMajorVersion,
                    u.FdiTechVersion,
                    u.CpuArchitecture,
                    u.Restricted,
                    u.idRuntime,
                    u.idAssembly,
                    u.idPackage,
                    u.Information
                 FROM Uip AS u
                 LEFT JOIN DeviceType AS d ON u.idPackage
                                            = d.idPackage
                 WHERE DeviceTypeGuid = @DeviceTypeIdentifier;"
                ;

                // The guid is upper-cased with invariant culture before binding; a null
                // deviceTypeGuid throws here and the catch turns it into a false result with the
                // exception message.
                var queryParameters = new
                {
                    DeviceTypeIdentifier = deviceTypeGuid.ToUpperInvariant()
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    uipList = reader
                       .Read<DbUipInformation>()
                       .ToList();
                }

                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                error   = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Returns just the guid strings of the UIPs attached to a device type's package. The same
        /// guid appears once per matching Uip row, so duplicates are kept rather than merged.
        /// </summary>
        public bool GetUipGuidList(SQLiteConnection connection, string deviceTypeGuid, out List<string> uipGuidList, out string error)
        {
            error       = null;
            uipGuidList = new List<string>();

            bool success;

            try
            {
                // Three columns are selected but Read<string> maps only the first one, which is
                // why UipGuid must stay the first column in this SELECT.
                string query = @"
                SELECT
                    u.UipGuid,
                    d.idPackage,
                    d.DeviceTypeGuid
                 FROM Uip AS u
                 LEFT JOIN DeviceType AS d ON u.idPackage
                                            = d.idPackage
                 WHERE DeviceTypeGuid = @DeviceTypeIdentifier;"
                ;

                var queryParameters = new
                {
                    DeviceTypeIdentifier = deviceTypeGuid.ToUpperInvariant()
                };

                // Each row becomes one string from its first column; no rows gives an empty list
                // and true.
                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    uipGuidList = reader
                       .Read<string>()
                       .ToList();
                }

                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                error   = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Decides whether a UIP guid and version pair is used by more than one device by counting
        /// Uip rows across all packages. Success and the shared flag are separate: true with shared
        /// false covers both a single row and no row at all.
        /// </summary>
        public bool IsUipShared(SQLiteConnection connection, string uipGuid, string uipVersion, out bool shared, out string error)
        {
            error  = null;
            shared = false;

            bool success;

            try
            {
                /// Since when Uip has the same Guid and Version it clearly means that another Device 
                /// is using it, because we do not allow the same device to have different Uips with the same 
                /// Guid and Version.
                string query = @"
                SELECT UipGuid FROM Uip
                WHERE UipGuid = @UipGuid AND UipVersion = @UipVersion;"
                ;

                var queryParameters = new
                {
                    UipGuid     = uipGuid,
                    UipVersion  = uipVersion
                };

                // Replaced by the query result below; the initial empty list only matters if the
                // read throws.
                var result = new List<string>();

                using (var queryResult = connection.QueryMultiple(query, queryParameters))
                {
                    result = queryResult
                       .Read<string>()
                       .ToList();
                }

                // Only the number of rows matters: one row (the UIP itself) gives false, two rows
                // for the same guid and version give true, zero gives false.
                shared = result.Count > 1;

                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                error   = ex.Message;
            }

            return success;
        }



        /// <summary>
        /// Inserts an Assembly row and then a Uip row that points to it. The new assembly id is not
        /// returned by the insert, so the method snapshots every idAssembly before and after and
        /// takes the one new id. This requires that no other writer adds assembly rows between the
        /// two snapshots. If the Uip insert fails, the Assembly row already written stays in place.
        /// </summary>
        public bool AddUipInformation(SQLiteConnection connection, DbUipInformation dbUipInformation, DbAssembly dbAssembly, int idPackage, out string error)
        {
            error = null;

            bool success;
            try
            {
                // The before-snapshot must be taken before the insert; without it the diff below
                // cannot single out the new row.
                success = GetAssemblyIds(connection, out var idAssembliesBefore, out error);
                if(!success)
                {
                    goto ExitGracefully;
                }

                string queryAssembly = @"
                        INSERT INTO Assembly
                        (
                            AssemblyName,
                            AssemblyPublicKeyToken,
                            AssemblyVersion,
                            AssemblyMajorVersion,
                            AssemblyFilePath
                        )
                        VALUES
                        (
                            @AssemblyName,
                            @AssemblyPublicKeyToken,
                            @AssemblyVersion,
                            @AssemblyMajorVersion,
                            @AssemblyFilePath
                        );";

                var assemblyParameters = new { AssemblyPublicKeyToken   = dbAssembly.AssemblyPublicKeyToken,
                                               AssemblyName             = dbAssembly.AssemblyName,
                                               AssemblyVersion          = dbAssembly.AssemblyVersion,
                                               AssemblyMajorVersion     = dbAssembly.AssemblyMajorVersion,
                                               AssemblyFilePath         = dbAssembly.AssemblyFilePath,
                };

                CommandDefinition assemblyCommandDefinition  = new CommandDefinition(queryAssembly, assemblyParameters);

                int insertedRows = connection.Execute(assemblyCommandDefinition);
                // A count other than one is treated as failure and skips both the second snapshot
                // and the Uip insert.
                success = insertedRows == 1;
                if(!success)
                {
                    error = $"Error inserting assembly";
                    goto ExitGracefully;
                }

                success = GetAssemblyIds(connection, out var idAssembliesAfter, out error);
                if(!success)
                {
                    goto ExitGracefully;
                }

                // Except is a set difference: before {1, 2, 5} and after {1, 2, 5, 6} give [6].
                // Any other count, such as two ids added meanwhile by another writer, fails with
                // the message below.
                var assemblyIdDifference = idAssembliesAfter.Except(idAssembliesBefore).ToList();
                success = assemblyIdDifference.Count == 1;
                if(!success)
                {
                    error = $"Error getting latest assembly id";
                    goto ExitGracefully;
                }

                // First is safe here because the count was just checked to be exactly one.
                var idAssembly = assemblyIdDifference.First();

                string queryInsertUip = @"
                        INSERT INTO Uip
                        (
                            UipGuid,
                            UipSystemLabel,
                            UipStyle,
                            UipVersion,
                            UipMajorVersion,
                            FdiTechVersion,

                            CpuArchitecture,
                            idRuntime,
                            idAssembly,
                            idPackage,
                            Information
                        )
                        VALUES
                        (
                            @UipGuid,
                            @UipSystemLabel,
                            @UipStyle,
                            @UipVersion,
                            @UipMajorVersion,
                            @FdiTechVersion,
                            @CpuArchitecture,

                            @IdRuntime,
                            @IdAssembly,
                            @IdPackage,
                            @Information
                        );";

                // Maps the runtime name to an idRuntime by exact, case-sensitive string
                // comparison: the first name gives 1, the second gives 2, and any other value,
                // including null, gives UnknownId (-1), which is stored as is.
                int suppliedRuntime =
                    dbUipInformation.RuntimeName == ".NET Framework CLR4" ? 1 : 
                        dbUipInformation.RuntimeName == "FdiHtml1" ? 2 : UnknownId;

                // UipMajorVersion is taken from the caller's object as given; nothing here derives
                // it from UipVersion, so callers must keep the two consistent.
                var insertUipParameters = new
                {
                    UipGuid         = dbUipInformation.UipGuid,
                    UipSystemLabel  = dbUipInformation.UipSystemLabel,
                    UipStyle        = dbUipInformation.UipStyle,
                    UipVersion      = dbUipInformation.UipVersion,
                    UipMajorVersion = dbUipInformation.UipMajorVersion,
                    FdiTechVersion  = dbUipInformation.FdiTechVersion,
                    CpuArchitecture = dbUipInformation.CpuArchitecture,
                    IdRuntime       = suppliedRuntime,
                    IdAssembly      = idAssembly,
                    IdPackage       = idPackage,

                    /// We are not able to find out about the other Uip Ids right now
                    /// so we do not store this information
                    Information     = ""
                };

                CommandDefinition insertUipCommandDefinition = new CommandDefinition(queryInsertUip, insertUipParameters);
                int insertedUipRows = connection.Execute(insertUipCommandDefinition);
                success = insertedRows == 1;
                if (!success)
                {
                    error = $"Error inserting UIP {dbUipInformation.UipGuid}";
                    goto ExitGracefully;
                }

            }
            catch (Exception ex)
            {
                success = false;
                error = ex.Message;
            }

            // Common exit for every early failure above; success is already false and error holds
            // either a message set here or the one from GetAssemblyIds.
            ExitGracefully:
            return success;
        }

        /// <summary>
        /// Returns every idAssembly currently in the table, unordered and unfiltered; an empty
        /// table gives an empty list and true. AddUipInformation calls it twice to find the id of
        /// the assembly it just inserted.
        /// </summary>
        public bool GetAssemblyIds(SQLiteConnection connection, out List<int> idAssemblies, out string error)
        {
            error = null;
            // Starts null so a caught exception leaves the caller with a null list, not an empty
            // one.
            idAssemblies = null;

            bool success;
            try
            {
                string query = "SELECT idAssembly FROM Assembly;";

                using (var queryResult = connection.QueryMultiple(query, null))
                {
                    idAssemblies = queryResult
                       .Read<int>()
                       .ToList();
                }

                success = idAssemblies != null;
            }
            catch (Exception ex)
            {
                success = false;
                error = ex.Message;
            }

            return success;
        }


        /// <summary>
        /// Removes a UIP and its assembly for a given device type: it looks the UIP up first to
        /// learn its runtime, assembly and package ids, deletes the Assembly row, then deletes the
        /// Uip row matching all of those ids. Each delete must remove exactly one row. If the
        /// assembly delete fails, the Uip row is left untouched.
        /// </summary>
        public bool RemoveUip(SQLiteConnection connection, string uipGuid, string deviceTypeGuid, out string error)
        {
            error = null;

            bool success;
            try
            {
                // When no UIP matches, this still returns true with a null result; reading
                // idAssembly below then throws and the catch turns that into false with the
                // exception message.
                success = GetUipInformation(connection, uipGuid, deviceTypeGuid, out var dbUipInformation, out error);
                if(!success)
                {
                    // Replaces the lookup's own error text with one naming the UIP guid.
                    error = $"Error getting uip information for '{uipGuid}'";

                    goto ExitGracefully;
                }

                string query = "DELETE FROM Assembly WHERE idAssembly  = @IdAssembly;"
                ;
                
                var queryParameters = new
                {
                    IdAssembly = dbUipInformation.idAssembly
                };

                CommandDefinition commandDefinition = new CommandDefinition(query, queryParameters);
                int deletedRows = connection.Execute(commandDefinition);
                // A count of zero, for example an assembly already removed, stops here and the Uip
                // row is not deleted.
                success = deletedRows == 1;
                if(!success)
                {
                    error = "Error deleting Assembly";
                    goto ExitGracefully;
                }


                // Matching on the guid plus all three foreign keys limits the delete to the row
                // found above rather than every Uip with this guid across packages.
                query = @"DELETE FROM Uip
                    WHERE   UipGuid     = @UipGuid
                    AND     idRuntime   = @IdRuntime
                    AND     idAssembly  = @IdAssembly
                    AND     idPackage   = @IdPackage
                    ;";

                var uipQueryParameters = new
                {
                    UipGuid = uipGuid,
                    IdRuntime = dbUipInformation.idRuntime,
                    IdAssembly = dbUipInformation.idAssembly,
                    IdPackage = dbUipInformation.idPackage
                };

                commandDefinition = new CommandDefinition(query, uipQueryParameters);
                deletedRows = connection.Execute(commandDefinition);

                // Zero or several deleted rows both count as failure, though the Assembly row is
                // already gone at this point.
                success = deletedRows == 1;
                if (!success)
                {
                    error = "Error deleting Uip";
                    goto ExitGracefully;
                }

            }
            catch(Exception ex)
            {
                error = ex.Message;
                success = false;
            }

            ExitGracefully:
            return success;
        }


        /// <summary>
        /// Loads every device type in one batch of three statements and returns them keyed by
        /// EddGuid. Communication interfaces and revisions are read as flat tables, grouped by
        /// idDeviceType and attached to their device type in memory, which avoids a query per
        /// device type. A duplicate DeviceTypeGuid makes Dictionary.Add throw; the catch then
        /// returns false, and dbDeviceTypes keeps the partly filled dictionary.
        /// </summary>
        public bool GetDeviceTypes(SQLiteConnection connection, out Dictionary<EddGuid, DbDeviceType> dbDeviceTypes, out string error)
        {
            dbDeviceTypes   = null;
            error           = null;

            bool success;
            try
            {
                // Spliced in just before the first statement's semicolon; as an empty string it
                // leaves the first SELECT without a filter, so every DeviceType row is returned.
                string whereClause = "";
                string query = @"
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
                        d.idPackage,
                        c.DeviceClassificationName,
                        d.DeploymentLocation,
                        d.EddFilePath,
                        q.PackageVersion,
                        q.PackageFileName,
                        q.PackageGuid,
                        q.FdiTechVersion,
                        p.ProtocolName

                    FROM DeviceType AS d
                    LEFT JOIN DeviceManufacturer AS m ON m.idManufacturer = d.idManufacturer
                    LEFT JOIN Package AS q ON q.idPackage = d.idPackage
                    LEFT JOIN Protocol AS p on p.idProtocol = m.idProtocol
                    LEFT JOIN DeviceClassification AS c ON c.idDeviceClassification = d.idDeviceClassification
                    "+whereClause+@";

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

                    ";

                // The grid reader yields result sets strictly in statement order, so the three
                // Read calls must stay in the order device types, interfaces, revisions.
                using (var reader = connection.QueryMultiple(query))
                {
                    /// IMPORTANT: Read returns queried rows left to right, so we must order them directly,
                    /// note this means that even if you are returning a subset of the rows, the reader
                    /// expects them to overlap ! This means that if we add a new column inside of the middle
                    /// of our table, we must change the 'Read' order explicitly.

                    var tmpDbDeviceTypeList = reader.Read<DbDeviceType>().ToList();

                    // Builds idDeviceType to interfaces: rows (7, A), (7, B), (9, C) give {7: [A,
                    // B], 9: [C]}. Interfaces whose idDeviceType matches no device type are simply
                    // never looked up.
                    var communicationInterfaceDictionary =
                          reader.Read<DbCommunicationInterface>().GroupBy(r => r.idDeviceType)
                                                                 .ToDictionary(g => g.Key, 
                                                                               g => g.AsEnumerable());

                    // Same grouping for revisions; the grouped sequences are turned into lists
                    // when attached below.
                    var deviceTypeRevisionDictionary =
                          reader.Read<DbDeviceRevision>().GroupBy(r => r.idDeviceType)
                                                         .ToDictionary(g => g.Key,
                                                                       g => g.AsEnumerable());

                    dbDeviceTypes = new Dictionary<EddGuid, DbDeviceType>();

                    foreach (var dbDeviceType in tmpDbDeviceTypeList)
                    {
                        // Device types with no interface rows are not given an empty collection
                        // here; they keep whatever default the DbDeviceType object has.
                        if(communicationInterfaceDictionary.TryGetValue(dbDeviceType.idDeviceType, out var communicationInterfaces))
                        {
                            dbDeviceType.CommunicationInterfaces = communicationInterfaces;
                        }

                        if(deviceTypeRevisionDictionary.TryGetValue(dbDeviceType.idDeviceType, out var deviceTypeRevisions))
                        {
                            dbDeviceType.DeviceRevisions = deviceTypeRevisions.ToList();
                        }


                        // The key is built from the stored guid string; any exception from EddGuid
                        // construction or a duplicate key ends the loop through the catch.
                        dbDeviceTypes.Add(new EddGuid(dbDeviceType.DeviceTypeGuid), dbDeviceType);
                    }

                }
                success = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Loads one device type by guid with its communication interfaces and revisions, using
        /// three statements that share one parameter. A missing device type is a failure here, not
        /// a null result: Single throws on an empty first result set and the catch returns false
        /// with that message.
        /// </summary>
        public bool GetDeviceType(SQLiteConnection connection, Guid identifier, out DbDeviceType dbDeviceType, out string error)
        {
            dbDeviceType = null;
            error = null;

            bool success;

            try
            {
                // The first statement ends in LIMIT 1, so duplicates never reach Single; the other
                // two filter through a join on the same guid and return every matching row.
                string query = @"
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
                        d.idPackage,
                        q.PackageVersion,
                        q.FdiTechVersion,
                        q.PackageFileName,
                        p.ProtocolName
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
                    ";

                // Guid.ToString() gives the hyphenated lower-case form, which is upper-cased with
                // invariant culture so the parameter matches guids stored in upper case.
                var queryParameters = new
                {
                    DeviceTypeIdentifier = identifier.ToString().ToUpper(CultureInfo.InvariantCulture)
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    dbDeviceType = reader
                       .Read<DbDeviceType>()
                       .Single();

                    // The two child lists are always replaced, so a device type without interfaces
                    // or revisions ends up with empty lists rather than null.
                    dbDeviceType.CommunicationInterfaces = reader
                       .Read<DbCommunicationInterface>()
                       .ToList();

                    dbDeviceType.DeviceRevisions = reader
                       .Read<DbDeviceRevision>()
                       .ToList();
                }

                success = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Deletes a device type by first removing its Package row by id and then the DeviceType
        /// row by guid. Each delete must affect exactly one row; if the package delete fails, the
        /// device type delete is not attempted. The guid is bound as passed, without upper-casing.
        /// </summary>
        public bool RemoveDeviceType(SQLiteConnection connection, string deviceTypeGuid, int idPackage, out string error)
        {
            error = null;

            bool success;
            try
            {
                string query = @"DELETE FROM Package WHERE idPackage = @IdPackage;";
                var queryParameters = new
                {
                    IdPackage = idPackage
                };

                var commandDefinition = new CommandDefinition(query, queryParameters);
                var deletedRows = connection.Execute(commandDefinition);
                success = deletedRows == 1;
                if(!success)
                {
                    // The error text carries the package id and the SQL text so the failing step
                    // can be told apart from the second delete.
                    error = $"Error deleting package with id '{idPackage}', query '{query}'";
                    goto ExitGracefully;
                }

                query = @"DELETE FROM DeviceType WHERE DeviceTypeGuid = @DeviceTypeIdentifier;";
                var deviceTypeQueryParameters = new
                {
                    DeviceTypeIdentifier = deviceTypeGuid
                };

                commandDefinition = new CommandDefinition(query, deviceTypeQueryParameters);
                deletedRows = connection.Execute(commandDefinition);
                success = deletedRows == 1;
                if(!success)
                {
                    error = $"Error deleting device type with edd guid '{deviceTypeGuid}', query '{query}'";
                    goto ExitGracefully;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                success = false;
            }

            ExitGracefully:
            return success;
        }




        /// <summary>
        /// Reports whether any DeviceType row has the given guid, upper-cased before binding. It
        /// has no error out parameter: failures are only logged and returned as false, with
        /// isPresent left false, so callers must check the result before trusting isPresent.
        /// </summary>
        public bool CheckIfDeviceTypePresent(SQLiteConnection connection, EddGuid eddGuid, out bool isPresent)
        {
            isPresent = false;

            bool success;

            string query = null;
            try
            {
                // The LEFT JOIN to Package neither adds nor removes rows for this check; presence
                // depends only on the WHERE clause.
                query = @"
                    SELECT
                        d.idDeviceType,
                        d.DeviceTypeGuid,
                        d.idPackage
                    FROM DeviceType AS d
                    LEFT JOIN Package AS p ON p.idPackage = d.idPackage
                    WHERE d.DeviceTypeGuid = @DeviceTypeIdentifier";

                var queryParameters = new
                {
                    DeviceTypeIdentifier = eddGuid.ToString().ToUpper(CultureInfo.InvariantCulture)
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    IEnumerable<DbDeviceType> result = reader.Read<DbDeviceType>();

                    // Any number of matching rows counts as present; the rows themselves are
                    // discarded.
                    isPresent = result.Count() > 0;

                }
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                // The query variable is declared outside the try so it can be included in the log
                // text here; it is null if the failure came before its assignment.
                string eddGuidString = eddGuid.ToString().ToUpperInvariant();
                Logger.Error(this, $"error checking if device type present '{eddGuidString}': query '{query}': " + ex.Message, null);
            }

            return success;
        }

        /// <summary>
        /// Inserts a device type with everything it depends on and returns the new package and
        /// device type ids. The manufacturer is reused or created, the classification must already
        /// exist, the package is always newly inserted, and the device type row is read back to
        /// learn its generated id before child rows are written. Both id outs stay UnknownId until
        /// their step succeeds, so they also tell how far a failed call got.
        /// </summary>
        public bool AddDeviceType(SQLiteConnection connection, DbPackage dbPackage, DbDeviceType dbDeviceType, int idProtocol, List<DbCommunicationInterface> dbCommunicationInterfaceList, out int idPackage, out int idDeviceType, out string error)
        {
            error       = null;
            idPackage   = UnknownId;
            idDeviceType= UnknownId;

            bool success;

            string query = null;
            try
            {
                // Looks the manufacturer up by code within the protocol; a lookup with no match
                // still returns true with idManufacturer set to UnknownId.
                success = GetManufacturerId(connection, dbDeviceType.ManufacturerCode, idProtocol, out int idManufacturer, out error);
                if (!success)
                {
                    goto ExitGracefully;
                }

                // Only when the lookup found nothing is a manufacturer row inserted;
                // AddManufacturer then reads the new id back through the same lookup.
                if(idManufacturer == UnknownId)
                {
                    success = AddManufacturer(connection, dbDeviceType.ManufacturerCode, idProtocol, dbDeviceType.ManufacturerName,
                        dbDeviceType.ManufacturerContact, dbDeviceType.ManufacturerUrl,
                        out idManufacturer, out error);
                }

                // Here success reflects the lookup when the manufacturer already existed, or
                // AddManufacturer when it had to be created.
                if(!success)
                {
                    var errorMessage = error;

                    error = "Adding manufacturer failed: '" + errorMessage + "'";
                    goto ExitGracefully;
                }

                // Classifications are never created by this method: a name not in
                // DeviceClassification fails the whole insert before any package row is written.
                success = GetClassificationId(connection, dbDeviceType.DeviceClassificationName, out int idDeviceClassification, out error);
                if(!success || idDeviceClassification == UnknownId)
                {
                    success = false;
                    var deviceClassificationName = dbDeviceType.DeviceClassificationName;

                    error = $"Device classification {deviceClassificationName} not found, +'"+ error + "'";
                    goto ExitGracefully;
                }
                
                // AddPackage inserts a package of the "Device" type; it does not return the new
                // id, so the id is looked up afterwards.
                success = AddPackage(connection, dbPackage, out error);
                if(!success)
                {
                    var errorMessage = error;
                    error = $"Adding package failed: '{errorMessage}'";
                    goto ExitGracefully;
                }

                // The major version is derived from the package version string: "2.1.0" gives
                // Major 2 and the string "2". Version.Parse needs at least major.minor, so a plain
                // "2" throws and the catch reports it.
                var majorVersion = Version.Parse(dbPackage.PackageVersion).Major.ToString();
                // Finds the package by guid and the derived major version; AddPackage stored
                // dbPackage.PackageMajorVersion as given, so the two must agree or the id is not
                // found and the call fails.
                success = GetPackageIdByGuid(connection, dbPackage.PackageGuid, majorVersion, out idPackage, out error);
                if(!success || idPackage == UnknownId)
                {
                    success = false;
                    error = $"Package id cannot be found + '{error}'";
                    goto ExitGracefully;
                }

                query = @"
                        INSERT INTO DeviceType
                        (
                            idManufacturer,
                            DeviceTypeCode,
                            DeviceTypeGuid,
                            DeviceTypeName,
                            DeviceTypeDate,
                            idDeviceClassification,
                            DeploymentLocation,
                            EddFilePath,
                            idPackage
                        )
                        VALUES
                        (
                            @IdManufacturer,
                            @DeviceTypeCode,
                            @DeviceTypeIdentifier,
                            @DeviceTypeName,
                            @DeviceTypeDate,
                            @IdDeviceClassification,
                            @DeploymentLocation,
                            @EddFilePath,
                            @IdPackage
                        );";

                // The guid is bound as given here, while GetDeviceType later searches for its
                // upper-cased form, so callers should supply it upper-case.
                var queryParametersDeviceType = new
                {
                    IdManufacturer              = idManufacturer,
                    DeviceTypeCode              = dbDeviceType.DeviceTypeCode,
                    DeviceTypeIdentifier        = dbDeviceType.DeviceTypeGuid,
                    DeviceTypeName              = dbDeviceType.DeviceTypeName,
                    DeviceTypeDate              = dbDeviceType.DeviceTypeDate,
                    IdDeviceClassification      = idDeviceClassification,
                    DeploymentLocation          = dbDeviceType.DeploymentLocation,
                    EddFilePath                 = dbDeviceType.EddFilePath,
                    IdPackage                   = idPackage,
                };

                var commandDefinitionDeviceType = new CommandDefinition(query, queryParametersDeviceType);
                var insertedRows = connection.Execute(commandDefinitionDeviceType);
                success = insertedRows == 1;
                if(!success)
                {
                    goto ExitGracefully;

                }

                // Reads the inserted row back to learn its idDeviceType; Guid.Parse throws on a
                // guid string it cannot parse, which the catch reports.
                success = GetDeviceType(connection, Guid.Parse(dbDeviceType.DeviceTypeGuid), out DbDeviceType dbDeviceTypeQueried, out error);
                if(!success)
                {
                    goto ExitGracefully;
                }

                idDeviceType = dbDeviceTypeQueried.idDeviceType;

                // Records whether the interface loop broke early, since a break alone does not
                // leave the loop in a way the code after it can see.
                bool foundError = false;

                // For each interface the profile is found or created by name within the protocol,
                // and then a CommunicationInterface row links it to the new device type with the
                // interface's version.
                foreach(var dbCommunicationInterface in dbCommunicationInterfaceList)
                {
                    success = GetCommunicationProfile(connection, idProtocol, dbCommunicationInterface.Name, out int idCommunicationProfile, out error);
                    if(!success)
                    {
                        foundError = true;
                        break;
                    }

                    // A profile missing for this protocol is created; its id is read back inside
                    // AddCommunicationProfile.
                    if (idCommunicationProfile == UnknownId)
                    {
                        success = AddCommunicationProfile(connection, idProtocol, dbCommunicationInterface.Name, out idCommunicationProfile, out error);
                    }

                    if(!success)
                    {
                        foundError = true;
                        break;
                    }

                    success = AddCommunicationInterface(connection, dbDeviceTypeQueried.idDeviceType, idCommunicationProfile, dbCommunicationInterface.Version, out error);
                    if (!success)
                    {
                        error = "Error inserting CommunicationInterface: "+ error;
                        foundError = true;
                        break;
                    }
                }

                if(foundError)
                {
                    goto ExitGracefully;
                }

                // Each revision string becomes one DeviceTypeRevision row; the loop stops at the
                // first failed insert, with error holding that insert's message.
                foreach(var deviceRevision in dbDeviceType.DeviceRevisions)
                {
                    success = AddDeviceTypeRevision(connection, dbDeviceTypeQueried.idDeviceType, deviceRevision.DeviceRevision, out error);
                    if(!success)
                    {
                        break;
                    }
                }

                // Each supported UIP becomes one SupportedUip row for the new device type; the
                // loop stops at the first failed insert.
                foreach(var supportedUip in dbDeviceType.SupportedUips)
                {
                    success = AddSupportedUip(connection, dbDeviceTypeQueried.idDeviceType, supportedUip, out error);
                    if(!success)
                    {
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                success = false;

                // query holds the last statement assigned in this method, the DeviceType insert,
                // or null if the failure happened before it.
                error = $"error insertion device type '{dbDeviceType.DeviceTypeGuid}': query '{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            ExitGracefully:
            return success;
        }


        /// <summary>
        /// Inserts one revision row for a device type. The count must be exactly one for success;
        /// exceptions are logged with the revision and SQL text as well as returned in error.
        /// </summary>
        private bool AddDeviceTypeRevision(SQLiteConnection connection, int idDeviceType, string deviceTypeRevision, out string error)
        {
            error = null;
            string query = null;

            bool success;
            try
            {
                query =
                    @"INSERT INTO DeviceTypeRevision ( idDeviceType,  DeviceTypeRevision)
                              VALUES                         (@IdDeviceType, @DeviceTypeRevision);";


                var queryParametersNewCommunicationInterface = new
                {
                    IdDeviceType        = idDeviceType,
                    DeviceTypeRevision  = deviceTypeRevision
                };

                var commandDefinitionNewCommunicationInterface = new CommandDefinition(query, queryParametersNewCommunicationInterface);
                var insertedRows = connection.Execute(commandDefinitionNewCommunicationInterface);
                success = insertedRows == 1;
            }
            catch (Exception ex)
            {
                success = false;
                error = $"error insertion device type revision '{deviceTypeRevision}': query '{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            return success;

        }

        /// <summary>
        /// Inserts one SupportedUip row tying a UIP guid, name, optional flag and version to a
        /// device type. Duplicates are not checked here; that is left to the table's own
        /// constraints.
        /// </summary>
        private bool AddSupportedUip(SQLiteConnection connection, int idDeviceType, DbSupportedUip supportedUip, out string error)
        {
            error = null;
            string query = null;

            bool success;
            try
            {
                query =
                    @"INSERT INTO SupportedUip (idDeviceType, UipGuid, Name, Optional, Version) VALUES (@IdDeviceType, @UipGuid, @Name, @Optional, @Version);";


                var queryParametersNewCommunicationInterface = new
                {
                    IdDeviceType = idDeviceType,
                    UipGuid      = supportedUip.UipGuid,
                    Name         = supportedUip.Name,
                    Optional     = supportedUip.Optional,
                    Version      = supportedUip.Version
                };

                var commandDefinitionNewCommunicationInterface = new CommandDefinition(query, queryParametersNewCommunicationInterface);
                var insertedRows = connection.Execute(commandDefinitionNewCommunicationInterface);
                success = insertedRows == 1;
            }
            catch (Exception ex)
            {
                success = false;
                error = $"error insertion device type supported uip with version '{supportedUip.Version}': query '{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            return success;
        }

        /// <summary>
        /// Inserts one document for a package; the package id comes from the idPackage argument,
        /// not from dbDocument, so callers can attach the same document data to any package.
        /// </summary>
        public bool AddDocument(SQLiteConnection connection, DbDocument dbDocument, int idPackage, out string error)
        {
            error = null;
            string query = null;

            bool success;

            try
            {
                query = @"
                        INSERT INTO Document
                        (
                            idPackage,
                            idDocumentType,
                            DocumentGuid,
                            DocumentFilePath,
                            DocumentSource
                        )
                        VALUES
                        (
                            @IdPackage,
                            @IdDocumentType,
                            @DocumentGuid,
                            @DocumentFilePath,
                            @DocumentSource
                        );";

                var queryParametersDocument = new
                {
                    IdPackage           = idPackage,
                    IdDocumentType      = dbDocument.idDocumentType,
                    DocumentGuid        = dbDocument.DocumentGuid,
                    DocumentFilePath    = dbDocument.DocumentFilePath,
                    DocumentSource      = dbDocument.DocumentSource
                };

                var commandDefinitionDocument = new CommandDefinition(query, queryParametersDocument);
                var insertedRows = connection.Execute(commandDefinitionDocument);
                success = insertedRows == 1;
            }
            catch (Exception ex)
            {
                success = false;
                error = $"error insertion document query '{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            return success;
        }


        /// <summary>
        /// Returns all documents of a package; SELECT * is mapped by column name onto DbDocument
        /// properties. The list starts empty, so both no documents and a caught exception give an
        /// empty list.
        /// </summary>
        public bool GetDocuments(SQLiteConnection connection, int idPackage, out List<DbDocument> dbDocumentList, out string error)
        {
            error = null;
            string query = null;

            bool success;

            dbDocumentList = new List<DbDocument>();

            try
            {
                query = @"SELECT * FROM Document WHERE idPackage = @IdPackage";

                var queryParameters = new
                {
                    IdPackage = idPackage
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    dbDocumentList = reader
                       .Read<DbDocument>()
                       .ToList();
                }

                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                error = $"error getting documents query '{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            return success;
        }

        /// <summary>
        /// Finds a manufacturer id by code and protocol, leaving UnknownId when none exists. Two
        /// rows with the same code and protocol make Single throw, which is logged and returned as
        /// false.
        /// </summary>
        private bool GetManufacturerId(SQLiteConnection connection, int manufacturerCode, int idProtocol, out int idManufacturer, out string error)
        {
            error = null;
            idManufacturer = UnknownId;

            bool success;

            var query = @"
                SELECT * FROM DeviceManufacturer
                WHERE ManufacturerCode = @ManufacturerCode
                AND   idProtocol       = @IdProtocol
            ";

            try
            {
                var queryParameters = new
                {
                    ManufacturerCode    = manufacturerCode,
                    IdProtocol          = idProtocol
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    IEnumerable<DbDeviceManufacturer> result = reader.Read<DbDeviceManufacturer>();

                    // Count() runs over the already-buffered rows, so checking it before Single
                    // does not query the database again.
                    if (result.Count() > 0)
                    {
                        var dbManufacturer = result.Single();

                        idManufacturer = dbManufacturer.idManufacturer;
                    }
                }

                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                error = $"error getting manufacturer id: query '{query}': " + ex.Message;
                Logger.Error(this, error, null);

            }

            return success;
        }

        /// <summary>
        /// Inserts a manufacturer and returns its id by reading it back through GetManufacturerId,
        /// since the insert yields only a row count. An insert that affects no rows leaves success
        /// false and idManufacturer at UnknownId.
        /// </summary>
        private bool AddManufacturer(SQLiteConnection connection, int code, int idProtocol, string name, string contact, string url, out int idManufacturer, out string error)
        {
            var success = false;

            error           = null;
            idManufacturer  = UnknownId;

            var query = @"
                    INSERT INTO DeviceManufacturer
                    (
                        ManufacturerCode,
                        idProtocol,
                        ManufacturerName,
                        ManufacturerContact,
                        manufacturerUrl
                    )
                    VALUES
                    (
                        @ManufacturerCode,
                        @IdProtocol,
                        @ManufacturerName,
                        @ManufacturerContact,
                        @ManufacturerUrl
                    );";

            try
            {
                int affectedRows = connection.Execute(query, new
                {
                    ManufacturerCode    = code,
                    IdProtocol          = idProtocol,
                    ManufacturerName    = name,
                    ManufacturerContact = contact,
                    ManufacturerUrl     = url
                });

                // Any non-zero count triggers the read-back; the result of that lookup becomes the
                // result of this method.
                if (affectedRows != 0)
                {
                    success = GetManufacturerId(connection, code, idProtocol, out idManufacturer, out error);
                }
            }
            catch(Exception ex)
            {
                error      = ex.Message;
                success    = false;

                Logger.Error(this, $"Error inserting manufacturer query '{query}',  {ex.Message}", null);
            }
            
            return success;
        }

        /// <summary>
        /// Looks up a classification id by exact name and leaves UnknownId when absent; duplicates
        /// by name make Single throw, which is logged and returned as false.
        /// </summary>
        private bool GetClassificationId(SQLiteConnection connection, string deviceClassificationName, out int idDeviceClassification, out string error)
        {
            error                       = null;
            idDeviceClassification      = UnknownId;

            bool success;

            const string query = @"SELECT * FROM DeviceClassification WHERE DeviceClassificationName = @DeviceClassificationName";

            try
            {
                var queryParameters = new
                {
                    DeviceClassificationName = deviceClassificationName
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    IEnumerable<DbDeviceClassification> result = reader.Read<DbDeviceClassification>();

                    if (result.Count() > 0)
                    {
                        var dbDeviceClassification = result.Single();

                        idDeviceClassification = dbDeviceClassification.idDeviceClassification;
                    }
                }

                success = true;

            }
            catch (Exception ex)
            {
                error   = ex.Message;
                success = false;

                Logger.Error(this, $"Error inserting manufacturer query '{query}',  {ex.Message}", null);
            }

            return success;
        }

        /// <summary>
        /// Finds a package by guid and major version string. Unlike the other lookups it uses
        /// First, so several matching packages do not fail; the first row returned wins.
        /// </summary>
        private bool GetPackageIdByGuid(SQLiteConnection connection, string packageGuid, string packageMajorVersion, out int idPackage, out string error)
        {
            error      = null;
            idPackage = UnknownId;

            const string query = "SELECT * FROM Package WHERE PackageGuid = @PackageGuid AND PackageMajorVersion = @PackageMajorVersion";

            bool success;

            try
            {
                var queryParameters = new
                {
                    PackageGuid         = packageGuid,
                    PackageMajorVersion = packageMajorVersion
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    IEnumerable<DbPackage> result = reader.Read<DbPackage>();

                    if (result.Count() > 0)
                    {
                        var dbPackage = result.First();

                        idPackage = dbPackage.idPackage;
                    }
                }

                success = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                success = false;

                Logger.Error(this, $"Error getting package id, query '{query}',  {ex.Message}", null);
            }

            return success;

        }

        /// <summary>
        /// Loads a whole package row by id; no match returns true with dbPackage still null, and
        /// duplicates cannot fail because First is used.
        /// </summary>
        public bool GetPackageByIdPackage(SQLiteConnection connection, int idPackage, out DbPackage dbPackage, out string error)
        {
            error = null;
            dbPackage = null;

            const string query = "SELECT * FROM Package WHERE idPackage = @IdPackage";

            bool success;

            try
            {
                var queryParameters = new { IdPackage = idPackage };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    IEnumerable<DbPackage> result = reader.Read<DbPackage>();

                    if (result.Count() > 0)
                    {
                        dbPackage = result.First();
                    }
                }

                success = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                success = false;

                Logger.Error(this, $"Error getting package id, query '{query}',  {ex.Message}", null);
            }

            return success;

        }

        /// <summary>
        /// Inserts a package whose type is always the one named "Device"; if that type is missing
        /// from PackageType, nothing is inserted and false is returned. Imported is stored as a
        /// date only.
        /// </summary>
        private bool AddPackage(SQLiteConnection connection, DbPackage dbPackage, out string error)
        {
            error = null;
            bool success;

            string query = null;
            try
            {
                // The package type is resolved by name on every call rather than cached, so it
                // must exist in PackageType before any device package is added.
                success = GetPackageTypeIdByName(connection, "Device", out int idPackageType, out error);
                if (!success || idPackageType == UnknownId)
                {
                    success = false;
                    goto ExitGracefully;
                }

                query = @"
                    INSERT INTO Package
                    (
                        idPackageType,
                        FdiTechVersion,
                        PackageGuid,
                        PackageVersion,
                        PackageMajorVersion,
                        PackageFileName,
                        Imported,
                        SignatureStatus,
                        CertificateStatus
                    )
                    VALUES
                    (
                        @IdPackageType,
                        @FdiTechVersion,
                        @PackageGuid,
                        @PackageVersion,
                        @PackageMajorVersion,
                        @PackageFileName,
                        @Imported,
                        @SignatureStatus,
                        @CertificateStatus
                    );";

                // Imported.Date drops the time of day: an import at 14:30 is stored as midnight of
                // the same date.
                var queryParameters = new
                {
                    IdPackageType           = idPackageType,
                    FdiTechVersion          = dbPackage.FdiTechVersion,
                    PackageGuid             = dbPackage.PackageGuid,
                    PackageVersion          = dbPackage.PackageVersion,
                    PackageMajorVersion     = dbPackage.PackageMajorVersion,
                    PackageFileName         = dbPackage.PackageFileName,
                    Imported                = dbPackage.Imported.Date,
                    SignatureStatus         = dbPackage.SignatureStatus,
                    CertificateStatus       = dbPackage.CertificateStatus
                };

                CommandDefinition commandDefinition  = new CommandDefinition(query, queryParameters);

                int insertedRows = connection.Execute(commandDefinition);
                success = insertedRows == 1;

            }
            catch (Exception ex)
            {
                error       = ex.Message;
                success     = false;

                Logger.Error(this, $"Error inserting package '{dbPackage.PackageGuid}' query '{query}',  {ex.Message}", null);
            }

            ExitGracefully:
            return success;
        }

        /// <summary>
        /// Looks up a package type id by exact name, leaving UnknownId when absent; duplicate names
        /// make Single throw.
        /// </summary>
        private bool GetPackageTypeIdByName(SQLiteConnection connection, string packageTypeName, out int idPackageType, out string error)
        {
            error           = null;
            idPackageType   = UnknownId;

            bool success;

            const string query = "SELECT * FROM PackageType WHERE PackageTypeName = @PackageTypeName";

            try
            {
                var queryParameters = new
                {
                    PackageTypeName = packageTypeName
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    IEnumerable<DbPackageType> result = reader.Read<DbPackageType>();

                    if (result.Count() > 0)
                    {
                        var dbPackageType = result.Single();

                        idPackageType = dbPackageType.idPackageType;
                    }
                }

                success = true;
            }
            catch (Exception ex)
            {
                error       = ex.Message;
                success     = false;

                Logger.Error(this, $"Error getting package type by name query '{query}',  {ex.Message}", null);
            }

            return success;
        }




        /// <summary>
        /// Finds a communication profile by name within a protocol, leaving UnknownId when none
        /// exists, so the same name can exist once for each protocol. Two matches for the same
        /// protocol make Single throw.
        /// </summary>
        private bool GetCommunicationProfile(SQLiteConnection connection, int idProtocol, string communicationProfileName, out int idCommunicationProfile, out string error)
        {
            error                   = null;
            idCommunicationProfile  = UnknownId;

            bool success;

            var query = @"SELECT * FROM CommunicationProfile
                          WHERE CommunicationProfileName = @CommunicationProfileName
                          AND   idProtocol               = @IdProtocol";

            try
            {
                var queryParameters = new
                {
                    CommunicationProfileName    = communicationProfileName,
                    IdProtocol                  = idProtocol
                };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    IEnumerable<DbCommunicationProfile> result = reader.Read<DbCommunicationProfile>();

                    if (result.Count() > 0)
                    {
                        var dbCommunicationProfile = result.Single();

                        idCommunicationProfile = dbCommunicationProfile.idCommunicationProfile;
                    }
                }

                success = true;

            }
            catch (Exception ex)
            {
                success = false;
                error = $"error getting communication profile:  query='{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            return success;
        }

        /// <summary>
        /// Inserts a profile for a protocol and reads its id back by name, the same pattern
        /// AddManufacturer uses. Only an insert count of exactly one triggers the read-back; any
        /// other count returns false.
        /// </summary>
        private bool AddCommunicationProfile(SQLiteConnection connection, int idProtocol, string communicationProfileName, out int idCommunicationProfile, out string error)
        {
            var success = false;

            error               = null;
            idCommunicationProfile  = UnknownId;

            const string query = @"INSERT INTO CommunicationProfile ( idProtocol,   CommunicationProfileName)
                          VALUES                           (@IdProtocol,  @CommunicationProfileName);";

            try
            {
                var queryParameters = new
                {
                    IdProtocol                  = idProtocol,
                    CommunicationProfileName    = communicationProfileName
                };

                var commandDefinitionCommunicationProfile = new CommandDefinition(query, queryParameters);
                int affectedRows = connection.Execute(commandDefinitionCommunicationProfile);

                if (affectedRows == 1)
                {
                    success = GetCommunicationProfile(connection, idProtocol, communicationProfileName, out idCommunicationProfile, out error);
                }
                
            }
            catch(Exception ex)
            {
                success = false;
                error = $"error inserting communication profile:  query='{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            return success;
        }

        /// <summary>
        /// Inserts one row linking a device type to a communication profile with a version string.
        /// Exceptions are returned in error but not logged; AddDeviceType adds its own prefix to
        /// the message.
        /// </summary>
        private bool AddCommunicationInterface(SQLiteConnection connection,int idDeviceType, int idCommunicationProfile, string version, out string error)
        {
            error = null;

            bool success;

            try
            {
                var query = @"
                        INSERT INTO CommunicationInterface
                        (
                            idDeviceType,
                            idCommunicationProfile,
                            Version
                        )
                        VALUES
                        (
                            @IdDeviceType,
                            @IdCommunicationProfile,
                            @Version
                        );";

                var queryParametersCommunicationInterface = new
                {
                    IdDeviceType                = idDeviceType,
                    IdCommunicationProfile      = idCommunicationProfile,
                    Version                     = version
                };

                var commandDefinitionCommunicationInterface = new CommandDefinition(query, queryParametersCommunicationInterface);
                var insertedRows = connection.Execute(commandDefinitionCommunicationInterface);
                success = insertedRows == 1;
            }
            catch(Exception ex)
            {
                error = ex.Message;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Reads one option value by name. A missing option is a success with optionValue null, so
        /// a row holding NULL looks the same as no row. Two rows with the same name make Single
        /// throw.
        /// </summary>
        public bool GetOption(SQLiteConnection connection, string optionName, out string optionValue, out string error)
        {
            error = null;
            optionValue = null;

            bool success;
            var query = $@"
                SELECT OptionValue FROM Option
                WHERE OptionName = @OptionName
            ";

            try
            {
                var queryParameters = new { OptionName = optionName };

                using (var reader = connection.QueryMultiple(query, queryParameters))
                {
                    IEnumerable<DbOption> result = reader.Read<DbOption>();

                    /// If none are found, it's also fine (optionValue remains "null")
                    if (result.Count() > 0)
                    {
                        var dbOption = result.Single();

                        optionValue = dbOption.OptionValue;
                    }
                }
                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                error = $"error getting option '{optionName}' query '{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            return success;
        }

        /// <summary>
        /// Writes an option as an insert-or-update: it reads the current value first and inserts
        /// when that value is null, otherwise updates the existing row. Because a NULL stored value
        /// also reads as null, such a row takes the insert branch.
        /// </summary>
        public bool SetOption(SQLiteConnection connection, string optionName, string optionValue, out string error)
        {
            bool success;

            string query = null;

            // Built before the try so both the insert and the update branch bind the same two
            // values.
            var queryParameters = new
            {
                OptionName  = optionName,
                OptionValue = optionValue
            };

            try
            {
                // A failed read leaves error as GetOption set it and jumps to the label inside the
                // try, skipping both writes.
                success = GetOption(connection, optionName, out var existingValue, out error);
                if(!success)
                {
                    goto ExitGracefully;
                }

                if(existingValue == null)
                {
                    query = @"
                        INSERT INTO Option
                        (
                            OptionName,
                            OptionValue
                        )
                        VALUES
                        (
                            @OptionName,
                            @OptionValue
                        );";

                    var commandDefinition = new CommandDefinition(query, queryParameters);
                    int insertedRows = connection.Execute(commandDefinition);
                    // The insert must add exactly one row.
                    success = insertedRows == 1;

                }
                else
                {
                    query = @"
                        UPDATE Option
                        SET OptionValue=@OptionValue
                        WHERE OptionName=@OptionName
                        ;";

                    var commandDefinition = new CommandDefinition(query, queryParameters);
                    int insertedRows = connection.Execute(commandDefinition);
                    // The update counts the rows whose name matched; anything other than one,
                    // including several rows with the same name, is reported as failure.
                    success = insertedRows == 1;
                }

                // The label sits inside the try because the jump to it comes from inside the same
                // try block.
                ExitGracefully:
                ;
            }
            catch (Exception ex)
            {
                success = false;
                error = $"error inserting option name '{optionName}', value '{optionValue}', query '{query}': " + ex.Message;
                Logger.Error(this, error, null);
            }

            return success;
        }

        /// <summary>
        /// Opens a new SQLite connection from the settings and hands it to the caller, who owns it
        /// and must dispose it; nothing in this class closes connections. The connection string is
        /// built before the try, so an exception from the provider is not caught here and reaches
        /// the caller.
        /// </summary>
        public static bool NewConnection(DbEngineSettings settings, out SQLiteConnection connection, out string error)
        {
            connection = null;
            error = null;

            bool success;

            var connectionString = DatabaseConnectionStringProvider.GetConnectionString(settings.ReadOnly, settings.UsePassword, settings.DatabasePath);
            try
            {
                // OpenAndReturn opens the connection and returns it, so connection is only
                // assigned once opening has succeeded.
                connection = new SQLiteConnection(connectionString).OpenAndReturn();
                success = true;
            }
            catch (Exception ex)
            {
                // The database path is appended so a failed open shows which file was tried.
                error = ex.Message + " database path '" + settings.DatabasePath + "'";
                success = false;
            }

            return success;
        }

    }
}
