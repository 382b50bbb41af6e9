using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Dapper;

using ZenbeFen.FdiDtm.Common;

using ZenbeFen.idtm.PackageManagement;

namespace ZenbeFen.idtm.Database
{
    /// <summary>
    /// Each public method catches its own exceptions and reports them as a false result plus a
    /// message, through the out error parameter or the logger. The caller supplies the connection
    /// and owns it. No method here opens a transaction, so each statement is committed on its own
    /// unless the caller wraps the calls.
    /// </summary>
    internal class DbEngine
    {
        /// <summary>
        /// This sentinel marks "no row found" in the id out parameters. Lookups return true
        /// together with this value when nothing matches, so callers must test both.
        /// </summary>
        public const int UnknownId = -1;

        public DbEngine(ILoggerFacade logger)
        {
            Logger = logger;
        }

        private ILoggerFacade Logger { get; }

        /// <summary>
        /// Returns true when the query ran, even when no UIP matched; in that case dbUipInformation
        /// is null.
        /// </summary>
        public bool GetUipInformation(
            SQLiteConnection connection,
            string uipGuid,
            out DbUipInformation dbUipInformation,
            out string error)
        {
            bool result = false;
            dbUipInformation = null;
            error = null;
            try
            {
                string commandText = @"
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
                    WHERE u.UipGuid = @UipGuid;";

                var commandParameters = new
                {
                    UipGuid = uipGuid
                };

                using (var multi = connection.QueryMultiple(commandText, commandParameters))
                {
                    // FirstOrDefault yields null when no UIP has this guid, and the method still
                    // returns true. Callers must check dbUipInformation for null, not just the
                    // result.
                    dbUipInformation = multi.Read<DbUipInformation>().FirstOrDefault();
                    result = true;
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }

            return result;
        }

        public bool GetUipGuidList(
            SQLiteConnection connection,
            string deviceTypeGuid,
            out List<string> uipGuidList,
            out string error)
        {
            error = null;
            uipGuidList = new List<string>();
            bool result;
            try
            {
                string commandText = @"
                SELECT
                    u.UipGuid,
                    d.idPackage,
                    d.DeviceTypeGuid
                 FROM Uip AS u
                 LEFT JOIN DeviceType AS d ON u.idPackage
                                            = d.idPackage
                 WHERE DeviceTypeGuid = @DeviceTypeIdentifier;";

                var commandParameters = new
                {
                    DeviceTypeIdentifier = deviceTypeGuid.ToUpperInvariant()
                };

                using (var multi = connection.QueryMultiple(commandText, commandParameters))
                {
                    // Read<string> maps only the first column, UipGuid. The package and device
                    // type columns are selected but not returned.
                    uipGuidList = multi.Read<string>().ToList();
                    result = true;
                }
            }
            catch (Exception exception)
            {
                result = false;
                error = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Inserts the assembly first and then the UIP that references it by id. A failure after
        /// the assembly insert leaves that assembly row in place.
        /// </summary>
        public bool AddUipInformation(
            SQLiteConnection connection,
            DbUipInformation dbUipInformation,
            DbAssembly dbAssembly,
            int idPackage,
            out string error)
        {
            bool result = false;
            error = null;
            try
            {
                // populate assembly
                string commandText = @"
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

                var commandParameters = new
                {
                    AssemblyName = dbAssembly.AssemblyName,
                    AssemblyPublicKeyToken = dbAssembly.AssemblyPublicKeyToken,
                    AssemblyVersion = dbAssembly.AssemblyVersion,
                    AssemblyMajorVersion = dbAssembly.AssemblyMajorVersion,
                    AssemblyFilePath = dbAssembly.AssemblyFilePath
                };

                var assemblyCommand = new CommandDefinition(commandText,
                    commandParameters,
                    flags: CommandFlags.Buffered);

                int assemblyRows = connection.Execute(assemblyCommand);

                // Execute returns the affected row count. A single-row INSERT gives 1, and
                // anything else is reported as a failure.
                result = assemblyRows == 1;
                if (!result)
                {
                    error = "Error inserting assembly";
                }
                else
                {
                    string selectText = @"
                    SELECT idAssembly FROM Assembly
                    WHERE   AssemblyName            = @AssemblyName
                        AND AssemblyPublicKeyToken  = @AssemblyPublicKeyToken
                        AND AssemblyVersion         = @AssemblyVersion
                        AND AssemblyMajorVersion    = @AssemblyMajorVersion
                        AND AssemblyFilePath        = @AssemblyFilePath
                    ;";

                    int idAssembly;
                    using (var multi = connection.QueryMultiple(selectText, commandParameters))
                    {
                        // First() throws when the select finds no row. The exception is caught
                        // below, so the method then returns false with the exception text as the
                        // error. The select matches on every inserted column rather than on the
                        // new row id, so if identical assembly rows already exist, whichever one
                        // SQLite returns first is used.
                        idAssembly = multi.Read<int>().First();
                        result = true;
                    }

                    // idAssembly comes from the database, so this only trips if a row was actually
                    // stored with id -1. A missing row has already thrown at First() above.
                    result = !(idAssembly == UnknownId);
                    if (!result)
                    {
                        error = "Error getting assembly id";
                    }
                    else
                    {
                        // populate uip
                        commandText = @"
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

                        int idRuntime;

                        // Runtime names map to fixed row ids, 1 and 2. The match is exact and
                        // case-sensitive, and any other name is stored as UnknownId.
                        switch (dbUipInformation.RuntimeName)
                        {
                            case ".NET Framework CLR4":
                                idRuntime = 1;
                                break;
                            case "FdiHtml1":
                                idRuntime = 2;
                                break;
                            default:
                                idRuntime = UnknownId;
                                break;
                        }

                        var uipParameters = new
                        {
                            UipGuid = dbUipInformation.UipGuid,
                            UipSystemLabel = dbUipInformation.UipSystemLabel,
                            UipStyle = dbUipInformation.UipStyle,
                            UipVersion = dbUipInformation.UipVersion,
                            UipMajorVersion = dbUipInformation.UipMajorVersion,
                            FdiTechVersion = dbUipInformation.FdiTechVersion,

                            CpuArchitecture = dbUipInformation.CpuArchitecture,
                            IdRuntime = idRuntime,
                            IdAssembly = idAssembly,
                            IdPackage = idPackage,
                            Information = ""
                        };

                        var uipCommand = new CommandDefinition(commandText,
                            uipParameters,
                            flags: CommandFlags.Buffered);

                        int uipRows = connection.Execute(uipCommand);

                        result = uipRows == 1;
                        if (!result)
                        {
                            error = "Error inserting UIP "+ dbUipInformation.UipGuid;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                result = false;
                error = exception.Message;
            }

            return result;
        }

        public bool RemoveUip(
            SQLiteConnection connection,
            string uipGuid,
            out string error)
        {
            error = null;
            bool result;
            try
            {
                // An unknown guid still returns true with null information. The dereference below
                // then throws, and the catch reports that exception's message instead of the
                // lookup message.
                result = GetUipInformation(
                    connection,
                    uipGuid,
                    out DbUipInformation dbUipInformation,
                    out error);
                if (!result)
                {
                    error = "Error getting uip information for '" + uipGuid + "'";
                }
                else
                {
                    // delete assembly
                    string commandText = @"DELETE FROM Assembly WHERE idAssembly  = @IdAssembly;";

                    var commandParameters = new
                    {
                        IdAssembly = dbUipInformation.idAssembly
                    };

                    var assemblyCommand = new CommandDefinition(
                        commandText,
                        commandParameters,
                        flags: CommandFlags.Buffered);

                    int assemblyRows = connection.Execute(assemblyCommand);

                    result = assemblyRows == 1;
                    if (!result)
                    {
                        error = "Error deleting Assembly";
                    }
                    else
                    {
                        // delete uip
                        commandText = @"DELETE FROM Uip
                    WHERE   UipGuid     = @UipGuid
                    AND     idRuntime   = @IdRuntime
                    AND     idAssembly  = @IdAssembly
                    AND     idPackage   = @IdPackage
                    ;";

                        var uipParameters = new
                        {
                            UipGuid = uipGuid,
                            IdRuntime = dbUipInformation.idRuntime,
                            IdAssembly = dbUipInformation.idAssembly,
                            IdPackage = dbUipInformation.idPackage,
                        };

                        var uipCommand = new CommandDefinition(
                            commandText,
                            uipParameters,
                            flags: CommandFlags.Buffered);

                        int uipRows = connection.Execute(uipCommand);

                        result = uipRows == 1;
                        if (!result)
                        {
                            error = "Error deleting Uip";
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Loads every device type, keyed by its guid, together with its interfaces and revisions,
        /// in one round trip of four result sets.
        /// </summary>
        public bool GetDeviceTypes(
            SQLiteConnection connection,
            out Dictionary<EddGuid, DbDeviceType> dbDeviceTypes,
            out string error)
        {
            dbDeviceTypes = null;
            error = null;
            bool result;
            try
            {
                // Empty, so the first select returns every device type.
                string whereStatement = "";

                string commandText = @"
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
                    " + whereStatement + @";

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

                using (var multi = connection.QueryMultiple(commandText, null))
                {
                    List<DbDeviceType> dbDeviceTypeList = multi.Read<DbDeviceType>().ToList();
                    Dictionary<int, IEnumerable<DbCommunicationInterface>> communicationInterfaceLookup
                        = multi.Read<DbCommunicationInterface>().GroupBy(r => r.idDeviceType)
                            .ToDictionary(g => g.Key, g => g.AsEnumerable());
                    Dictionary<int, IEnumerable<DbDeviceRevision>> deviceRevisionLookup
                        = multi.Read<DbDeviceRevision>().GroupBy(r => r.idDeviceType)
                            .ToDictionary(g => g.Key, g => g.AsEnumerable());
                    // ReadSingle expects exactly one row; COUNT always yields one. The result sets
                    // must be read in the order they appear in the command text: device types,
                    // interfaces, revisions, count.
                    int licenseWildcardCount = multi.ReadSingle<int>();

                    dbDeviceTypes = new Dictionary<EddGuid, DbDeviceType>();
                    foreach (var dbDeviceType in dbDeviceTypeList)
                    {
                        // This count covers every row in WildcardLicense, not just this device
                        // type, so every entry gets the same value.
                        dbDeviceType.LicenseWildcardCount = licenseWildcardCount;

                        if (communicationInterfaceLookup.TryGetValue(dbDeviceType.idDeviceType,
                            out IEnumerable<DbCommunicationInterface> interfaceCollection))
                        {
                            // Device types without interfaces keep whatever
                            // CommunicationInterfaces held before; nothing is assigned to them.
                            dbDeviceType.CommunicationInterfaces = interfaceCollection;
                        }

                        if (deviceRevisionLookup.TryGetValue(dbDeviceType.idDeviceType,
                            out IEnumerable<DbDeviceRevision> deviceRevisionCollection))
                        {
                            dbDeviceType.DeviceRevisions = deviceRevisionCollection.ToList();
                        }

                        // Dictionary.Add throws on a duplicate key, and the catch then fails the
                        // whole call. The LEFT JOIN on WildcardLicense returns one row per
                        // matching wildcard entry, so two entries for one device type produce the
                        // same guid twice.
                        dbDeviceTypes.Add(new EddGuid(dbDeviceType.DeviceTypeGuid), dbDeviceType);
                    }

                    result = true;
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
            }

            return result;
        }

        public bool GetDeviceType(
            SQLiteConnection connection,
            Guid identifier,
            out DbDeviceType dbDeviceType,
            out string error)
        {
            dbDeviceType = null;
            error = null;
            bool result;
            try
            {
                string commandText = @"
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

                // Guid.ToString() gives lower-case hex, and SQLite's = on text is case-sensitive
                // by default. The identifier is upper-cased so it matches guids stored in upper
                // case.
                string upperCaseIdentifier = identifier.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                var commandParameters = new
                {
                    DeviceTypeIdentifier = upperCaseIdentifier
                };

                using (var multi = connection.QueryMultiple(commandText, commandParameters))
                {
                    // Single() throws when no device type matches. An unknown guid therefore
                    // returns false with the exception text as the error, and dbDeviceType stays
                    // null. LIMIT 1 keeps it from ever seeing more than one row.
                    dbDeviceType = multi.Read<DbDeviceType>().Single();
                    dbDeviceType.CommunicationInterfaces = multi.Read<DbCommunicationInterface>().ToList();
                    dbDeviceType.DeviceRevisions = multi.Read<DbDeviceRevision>().ToList();
                    dbDeviceType.LicenseWildcardCount = multi.ReadSingle<int>();
                    result = true;
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Removes a package and then the device type by guid. Both deletes must hit exactly one
        /// row.
        /// </summary>
        public bool RemoveDeviceType(
            SQLiteConnection connection,
            string deviceTypeGuid,
            int idPackage,
            out string error)
        {
            error = null;
            bool result;
            try
            {
                // remove package
                string commandText = @"DELETE FROM Package WHERE idPackage = @IdPackage;";

                var commandParameters = new
                {
                    IdPackage = idPackage,
                };

                var packageCommand = new CommandDefinition(
                    commandText,
                    commandParameters,
                    flags: CommandFlags.Buffered);

                // The package row is deleted first. If no device type matches afterwards, the
                // package is already gone and the method still returns false.
                int packageRows = connection.Execute(packageCommand);

                // Exactly one package row must go. Zero means the id was unknown, and the device
                // type is then left untouched.
                result = packageRows == 1;
                if (!result)
                {
                    error = $"Error deleting package with id '{idPackage}', query '{commandText}'";
                }
                else
                {
                    // remove the device type
                    commandText = @"DELETE FROM DeviceType WHERE DeviceTypeGuid = @DeviceTypeIdentifier;";
                    
                    var deviceTypeParameters = new
                    {
                        DeviceTypeIdentifier = deviceTypeGuid,
                    };

                    var deviceTypeCommand = new CommandDefinition(
                        commandText,
                        deviceTypeParameters,
                        flags: CommandFlags.Buffered);

                    int rows = connection.Execute(deviceTypeCommand);

                    result = rows == 1;
                    if (!result)
                    {
                        error = $"Error deleting device type with edd guid '{deviceTypeGuid}', query '{commandText}'";
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
            }

            return result;
        }

        public bool CheckIfDeviceTypePresent(SQLiteConnection connection,
            EddGuid eddGuid,
            out bool isPresent)
        {
            isPresent = false;
            bool result;
            string commandText = null;
            try
            {
                commandText = @"
                    SELECT
                        d.idDeviceType,
                        d.DeviceTypeGuid,
                        d.idPackage
                    FROM DeviceType AS d
                    LEFT JOIN Package AS p ON p.idPackage = d.idPackage
                    WHERE d.DeviceTypeGuid = @DeviceTypeIdentifier";

                var packageParams = new
                {
                    DeviceTypeIdentifier = eddGuid.ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture)
                };

                using (var multi = connection.QueryMultiple(commandText, packageParams))
                {
                    IEnumerable<DbDeviceType> recordSet = multi.Read<DbDeviceType>();
                    // Only presence matters; the selected columns are not used. The LEFT JOIN on
                    // Package does not change the row count.
                    isPresent = recordSet.Count() > 0;
                    result = true;
                }
            }
            catch (Exception exception)
            {
                // This method reports failures only through the logger, and isPresent stays false.
                result = false;
                string upperedDeviceTypeGuid = eddGuid.ToString().ToUpperInvariant();
                Logger.Error(
                    this,
                    "error checking if device type present '" + upperedDeviceTypeGuid + "': query '" + commandText + "': " + exception.Message);
            }

            return result;
        }

        /// <summary>
        /// On success, idPackage and idDeviceType hold the new row ids; on any failure they may
        /// still be UnknownId.
        /// </summary>
        public bool AddDeviceType(
            SQLiteConnection connection,
            DbPackage dbPackage,
            DbDeviceType dbDeviceType,
            int idProtocol,
            List<DbCommunicationInterface> dbCommunicationInterfaceList,
            out int idPackage,
            out int idDeviceType,
            out string error)
        {
            error = null;
            idPackage = UnknownId;
            idDeviceType = UnknownId;
            bool result;
            string commandText = null;
            try
            {
                // find or insert the manufacturer
                result = GetManufacturerId(
                    connection,
                    dbDeviceType.ManufacturerCode,
                    idProtocol,
                    out int idManufacturer,
                    out error);
                // A lookup that merely finds no manufacturer still returns true. Only an exception
                // reaches this branch, and it already carries its error text.
                if (!result)
                {
                    // real error
                }
                else
                {
                    // Manufacturers are found or inserted, keyed by code plus protocol. The same
                    // code under another protocol becomes a separate row.
                    if (idManufacturer == UnknownId)
                    {
                        result = AddManufacturer(
                            connection,
                            dbDeviceType.ManufacturerCode,
                            idProtocol,
                            dbDeviceType.ManufacturerName,
                            dbDeviceType.ManufacturerContact,
                            dbDeviceType.ManufacturerUrl,
                            out idManufacturer,
                            out error);
                    }

                    if (!result)
                    {
                        error = "Adding manufacturer failed: '" + error + "'";
                    }
                    else
                    {
                        // get the classification
                        result = GetClassificationId(
                            connection,
                            dbDeviceType.DeviceClassificationName,
                            out int idDeviceClassification,
                            out error);
                        if (!result || idDeviceClassification == UnknownId)
                        {
                            result = false;
                            error = "Device classification " + dbDeviceType.DeviceClassificationName
                                + " not found, +'" + error + "'";
                        }
                        else
                        {
                            // Package must be added before DeviceType, because DeviceType.idPackage is foreign key of Package.idPackage
                            result = AddPackage(connection, dbPackage, out error);
                            if (!result)
                            {
                                error = "Adding package failed: +{error}";
                            }
                            else
                            {
                                // The package id is re-read by guid because AddPackage does not
                                // return the new row id.
                                result = GetPackageIdByGuid(
                                    connection,
                                    dbPackage.PackageGuid,
                                    out idPackage,
                                    out error);
                                if (!result || idPackage == UnknownId)
                                {
                                    result = false;
                                    error = "Package id cannot be found + '" + error + "'";
                                }
                                else
                                {
                                    commandText = @"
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

                                    var deviceTypeParams = new
                                    {
                                        IdManufacturer = idManufacturer,
                                        DeviceTypeCode = dbDeviceType.DeviceTypeCode,
                                        DeviceTypeIdentifier = dbDeviceType.DeviceTypeGuid,
                                        DeviceTypeName = dbDeviceType.DeviceTypeName,
                                        DeviceTypeDate = dbDeviceType.DeviceTypeDate,
                                        IdDeviceClassification = idDeviceClassification,
                                        DeploymentLocation = dbDeviceType.DeploymentLocation,
                                        EddFilePath = dbDeviceType.EddFilePath,
                                        IdPackage = idPackage,
                                    };

                                    var deviceTypeCommand = new CommandDefinition(commandText,
                                        deviceTypeParams,
                                        flags: CommandFlags.Buffered);

                                    int rows = connection.Execute(deviceTypeCommand);

                                    result = rows == 1;
                                    if (!result)
                                    {
                                        // real error
                                    }
                                    else
                                    {
                                        // retrieve the device type id
                                        result = GetDeviceType(
                                            connection,
                                            Guid.Parse(dbDeviceType.DeviceTypeGuid),
                                            out DbDeviceType newDbDeviceType,
                                            out error);
                                        if (!result)
                                        {
                                            // real error
                                        }
                                        else
                                        {
                                            // From here on the new device type exists. Interfaces
                                            // and revisions that fail part-way leave the ones
                                            // added before them in place.
                                            idDeviceType = newDbDeviceType.idDeviceType;

                                            // populate communication interfaces
                                            bool interfaceBreak = false;
                                            foreach (DbCommunicationInterface communicationInterface
                                                in dbCommunicationInterfaceList)
                                            {
                                                // Communication profiles are found or inserted per
                                                // protocol and name, in the same way as
                                                // manufacturers.
                                                result = GetCommunicationProfile(
                                                    connection,
                                                    idProtocol,
                                                    communicationInterface.Name,
                                                    out int idCommunicationProfile,
                                                    out error);
                                                if (!result)
                                                {
                                                    interfaceBreak = true;
                                                    break;
                                                }

                                                // The insert runs only when the lookup succeeded and
                                                // found nothing.
                                                if (idCommunicationProfile == UnknownId)
                                                {
                                                    result = AddCommunicationProfile(
                                                        connection,
                                                        idProtocol,
                                                        communicationInterface.Name,
                                                        out idCommunicationProfile,
                                                        out error);
                                                }

                                                if (!result)
                                                {
                                                    interfaceBreak = true;
                                                    break;
                                                }

                                                result = AddCommunicationInterface(
                                                    connection,
                                                    newDbDeviceType.idDeviceType,
                                                    idCommunicationProfile,
                                                    communicationInterface.Version,
                                                    out error);
                                                if (!result)
                                                {
                                                    error = "Error inserting CommunicationInterface: " + error;
                                                    interfaceBreak = true;
                                                    break;
                                                }
                                            }

                                            // interfaceBreak records the failure. result also
                                            // holds false at this point, so the method returns
                                            // false.
                                            if (interfaceBreak)
                                            {
                                                // real error
                                            }
                                            else
                                            {
                                                // populate device type revisions
                                                foreach (DbDeviceRevision deviceRevision
                                                    in dbDeviceType.DeviceRevisions)
                                                {
                                                    result = AddDeviceTypeRevision(
                                                        connection,
                                                        newDbDeviceType.idDeviceType,
                                                        deviceRevision.DeviceRevision,
                                                        out error);
                                                    if (!result)
                                                    {
                                                        // real error
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                result = false;
                // commandText holds only the device type insert text. Failures in helper calls
                // before that insert report null here.
                error = "error insertion device type '" + dbDeviceType.DeviceTypeGuid
                    + "': query '" + commandText + "': " + exception.Message;
                Logger.Error(this, error);
            }

            return result;
        }

        private bool AddDeviceTypeRevision(SQLiteConnection connection,
            int idDeviceType,
            string deviceTypeRevision,
            out string error)
        {
            error = null;
            bool result;
            string commandText = null;
            try
            {
                // The row count is the only success signal, and error stays null when it is not 1.
                commandText = @"INSERT INTO DeviceTypeRevision ( idDeviceType,  DeviceTypeRevision)
                              VALUES                         (@IdDeviceType, @DeviceTypeRevision);";

                var commandParameters = new
                {
                    IdDeviceType = idDeviceType,
                    DeviceTypeRevision = deviceTypeRevision,
                };
                var command = new CommandDefinition(commandText,
                    commandParameters,
                    flags: CommandFlags.Buffered);

                int rows = connection.Execute(command);

                result = rows == 1;
            }
            catch (Exception exception)
            {
                result = false;
                error = "error insertion device type revision '" + deviceTypeRevision
                    + "': query '" + commandText + "': " + exception.Message;
                Logger.Error(this, error);
            }

            return result;
        }

        private bool GetManufacturerId(
            SQLiteConnection connection,
            int manufacturerCode,
            int idProtocol,
            out int idManufacturer,
            out string error)
        {
            bool result = false;
            error = null;
            idManufacturer = UnknownId;
            string commandText = @"
                SELECT * FROM DeviceManufacturer
                WHERE ManufacturerCode = @ManufacturerCode
                AND   idProtocol       = @IdProtocol
            ";

            try
            {
                var commandParams = new
                {
                    ManufacturerCode = manufacturerCode,
                    IdProtocol = idProtocol
                };

                using (var multi = connection.QueryMultiple(commandText, commandParams))
                {
                    IEnumerable<DbDeviceManufacturer> recordSet = multi.Read<DbDeviceManufacturer>();
                    // Count() enumerates the buffered result. Single() then throws if several
                    // manufacturers share this code and protocol, which turns into a false result.
                    if (recordSet.Count() > 0)
                    {
                        var manufacturer = recordSet.Single();
                        idManufacturer = manufacturer.idManufacturer;
                    }
                }

                result = true;
            }
            catch (Exception exception)
            {
                result = false;
                error = exception.Message;
                error = "error getting manufacturer id: query '" + commandText + "': " + exception.Message;
                Logger.Error(this, error);
            }

            return result;
        }

        private bool AddManufacturer(
            SQLiteConnection connection,
            int code,
            int idProtocol,
            string name,
            string contact,
            string url,
            out int idManufacturer,
            out string error)
        {
            bool result = false;
            error = null;
            idManufacturer = UnknownId;
            string commandText = null;
            try
            {
                commandText = @"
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

                var commandParams = new
                {
                    ManufacturerCode = code,
                    IdProtocol = idProtocol,
                    ManufacturerName = name,
                    ManufacturerContact = contact,
                    ManufacturerUrl = url
                };

                int rows = connection.Execute(commandText, commandParams);
                // When zero rows are inserted, the method returns false with error still null.
                if (rows != 0)
                {
                    // The new id is read back by the same code and protocol key rather than taken
                    // from the insert.
                    result = GetManufacturerId(
                        connection,
                        code,
                        idProtocol,
                        out idManufacturer,
                        out error);
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
                Logger.Error(this, "Error inserting manufacturer query '" + commandText + "',  " + exception.Message);
            }

            return result;
        }

        private bool GetClassificationId(
            SQLiteConnection connection,
            string deviceClassificationName,
            out int idDeviceClassification,
            out string error)
        {
            error = null;
            idDeviceClassification = UnknownId;
            bool result;
            string commandText = "SELECT * FROM DeviceClassification WHERE DeviceClassificationName = @DeviceClassificationName";
            try
            {
                var commandParams = new
                {
                    DeviceClassificationName = deviceClassificationName,
                };

                using (var multi = connection.QueryMultiple(commandText, commandParams))
                {
                    IEnumerable<DbDeviceClassification> recordSet = multi.Read<DbDeviceClassification>();
                    if (recordSet.Count() > 0)
                    {
                        var classification = recordSet.Single();
                        idDeviceClassification = classification.idDeviceClassification;
                    }
                }

                result = true;
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
                // This log text mentions inserting a manufacturer, but the failing query is the
                // classification lookup held in commandText.
                Logger.Error(this, "Error inserting manufacturer query '" + commandText + "',  " + exception.Message);
            }

            return result;
        }

        private bool GetPackageIdByGuid(
            SQLiteConnection connection,
            string packageGuid,
            out int idPackage,
            out string error)
        {
            error = null;
            idPackage = UnknownId;
            bool result;
            string commandText = "SELECT * FROM Package WHERE PackageGuid = @PackageGuid";
            try
            {
                var commandParams = new
                {
                    PackageGuid = packageGuid
                };
                using (var multi = connection.QueryMultiple(commandText, commandParams))
                {
                    IEnumerable<DbPackage> recordSet = multi.Read<DbPackage>();
                    // First() tolerates several packages with the same guid and takes whichever
                    // SQLite returns first.
                    if (recordSet.Count() > 0)
                    {
                        var package = recordSet.First();
                        idPackage = package.idPackage;
                    }
                }

                result = true;
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
                Logger.Error(this, "Error getting package id, query '" + commandText + "',  " + exception.Message);
            }

            return result;
        }

        public bool GetPackageByIdPackage(
            SQLiteConnection connection,
            int idPackage,
            out DbPackage dbPackage,
            out string error)
        {
            error = null;
            dbPackage = null;
            bool result;
            string commandText = "SELECT * FROM Package WHERE idPackage = @IdPackage";
            try
            {
                var commandParams = new
                {
                    IdPackage = idPackage
                };
                using (var multi = connection.QueryMultiple(commandText, commandParams))
                {
                    IEnumerable<DbPackage> recordSet = multi.Read<DbPackage>();
                    // A missing package returns true with dbPackage left null.
                    if (recordSet.Count() > 0)
                    {
                        dbPackage = recordSet.First();
                    }
                }

                result = true;
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
                Logger.Error(this, "Error getting package id, query '" + commandText + "',  " + exception.Message);
            }

            return result;
        }

        private bool AddPackage(
            SQLiteConnection connection,
            DbPackage dbPackage,
            out string error)
        {
            error = null;
            bool result;
            string commandText = null;

            try
            {
                // The package type is looked up by the fixed name "Device". It must already exist
                // in PackageType.
                result = GetPackageTypeIdByName(
                    connection,
                    "Device",
                    out int idPackageType,
                    out error);

                // When the lookup fails or finds no row, nothing is inserted and false is returned.
                if (!result || idPackageType == UnknownId)
                {
                    // package type not available
                    result = false;
                }
                else
                {
                    commandText = @"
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

                    var commandParams = new
                    {
                        IdPackageType = idPackageType,
                        FdiTechVersion = dbPackage.FdiTechVersion,
                        PackageGuid = dbPackage.PackageGuid,
                        PackageVersion = dbPackage.PackageVersion,
                        PackageMajorVersion = dbPackage.PackageMajorVersion,
                        PackageFileName = dbPackage.PackageFileName,
                        Imported = dbPackage.Imported.Date,
                        SignatureStatus = dbPackage.SignatureStatus,
                        CertificateStatus = dbPackage.CertificateStatus
                    };

                    var command = new CommandDefinition(commandText,
                        commandParams,
                        flags: CommandFlags.Buffered);

                    int rows = connection.Execute(command);

                    result = rows == 1;
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
                Logger.Error(this, "Error inserting package '" + dbPackage.PackageGuid + "' query '" + commandText + "',  " + exception.Message);
            }

            return result;
        }

        private bool GetPackageTypeIdByName(
            SQLiteConnection connection,
            string packageTypeName,
            out int idPackageType,
            out string error)
        {
            error = null;
            idPackageType = UnknownId;
            bool result;
            string commandText = "SELECT * FROM PackageType WHERE PackageTypeName = @PackageTypeName";
            try
            {
                var commandParams = new
                {
                    PackageTypeName = packageTypeName
                };

                using (var multi = connection.QueryMultiple(commandText, commandParams))
                {
                    IEnumerable<DbPackageType> recordSet = multi.Read<DbPackageType>();
                    if (recordSet.Count() > 0)
                    {
                        // Single() throws if two package types share the name, which turns into a
                        // false result.
                        var packageType = recordSet.Single();
                        idPackageType = packageType.idPackageType;
                    }
                }

                result = true;
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
                Logger.Error(this, "Error getting package type by name query '" + commandText + "',  " + exception.Message);
            }

            return result;
        }

        private bool GetCommunicationProfile(
            SQLiteConnection connection,
            int idProtocol,
            string communicationProfileName,
            out int idCommunicationProfile,
            out string error)
        {
            error = null;
            idCommunicationProfile = UnknownId;
            bool result;
            string commandText = @"SELECT * FROM CommunicationProfile
                          WHERE CommunicationProfileName = @CommunicationProfileName
                          AND   idProtocol               = @IdProtocol";
            try
            {
                var commandParams = new
                {
                    CommunicationProfileName = communicationProfileName,
                    IdProtocol = idProtocol,
                };

                IEnumerable<DbCommunicationProfile> recordSet;
                using (var multi = connection.QueryMultiple(commandText, commandParams))
                {
                    recordSet = multi.Read<DbCommunicationProfile>();
                    if (recordSet.Count() > 0)
                    {
                        // Single() throws if the name is duplicated within one protocol, which
                        // turns into a false result.
                        var communicationProfile = recordSet.Single();
                        idCommunicationProfile = communicationProfile.idCommunicationProfile;
                    }
                }

                result = true;
            }
            catch (Exception exception)
            {
                result = false;
                error = "error getting communication profile:  query='" + commandText + "': " + exception.Message;
                Logger.Error(this, error);
            }

            return result;
        }

        private bool AddCommunicationProfile(
            SQLiteConnection connection,
            int idProtocol,
            string communicationProfileName,
            out int idCommunicationProfile,
            out string error)
        {
            bool result = false;
            error = null;
            idCommunicationProfile = UnknownId;
            string commandText = @"INSERT INTO CommunicationProfile ( idProtocol,   CommunicationProfileName)
                          VALUES                           (@IdProtocol,  @CommunicationProfileName);";
            try
            {
                var commandParams = new
                {
                    IdProtocol = idProtocol,
                    CommunicationProfileName = communicationProfileName,
                };

                var command = new CommandDefinition(commandText,
                    commandParams,
                    flags: CommandFlags.Buffered);

                int rows = connection.Execute(command);
                // The id is read back by protocol and name. Any row count other than 1 returns
                // false with error null.
                if (rows == 1)
                {
                    result = GetCommunicationProfile(
                        connection,
                        idProtocol,
                        communicationProfileName,
                        out idCommunicationProfile,
                        out error);
                }
            }
            catch (Exception exception)
            {
                result = false;
                error = "error inserting communication profile:  query='" + commandText + "': " + exception.Message;
                Logger.Error(this, error);
            }

            return result;
        }

        private bool AddCommunicationInterface(
            SQLiteConnection connection,
            int idDeviceType,
            int idCommunicationProfile,
            string version,
            out string error)
        {
            error = null;
            bool result;
            try
            {
                string commandText = @"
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

                var commandParams = new
                {
                    IdDeviceType = idDeviceType,
                    IdCommunicationProfile = idCommunicationProfile,
                    Version = version
                };

                var command = new CommandDefinition(commandText,
                    commandParams,
                    flags: CommandFlags.Buffered);

                int rows = connection.Execute(command);

                // The only failure reported through error is an exception; a zero row count leaves
                // error null.
                result = rows == 1;
            }
            catch (Exception exception)
            {
                error = exception.Message;
                result = false;
            }

            return result;
        }

        public static bool NewConnection(
            DbEngineSettings settings,
            out SQLiteConnection connection,
            out string error)
        {
            connection = null;
            error = null;
            bool result;
            // The connection string is built before the try, so failures while building it reach
            // the caller as exceptions rather than as error.
            string connectionString = DatabaseConnectionStringProvider.GetConnectionString(
                settings.ReadOnly,
                settings.UsePassword,
                settings.DatabasePath);
            try
            {
                // OpenAndReturn returns an already opened connection. The caller owns it and must
                // dispose it.
                connection = new SQLiteConnection(connectionString).OpenAndReturn();
                result = true;
            }
            catch (Exception exception)
            {
                // The database path is appended so that open failures show which file was tried.
                error = exception.Message + " database path '" + settings.DatabasePath + "'";
                result = false;
            }

            return result;
        }
    }
}
