/*
 * Defines the data shapes for results: fixed error entries pairing an errorId with a description
 * that may hold {0}-style placeholders, log messages built from them, and containers for listing,
 * adding and removing device types. A LogMessage takes a level, one of the predefined idtmAppError
 * instances and optional arguments that fill the placeholders. The add and remove results create
 * their lists empty in the constructor, while JsonResultList leaves its fields null.
 * JsonDeviceType keeps every value as a string, manufacturer and device type codes included.
 */
using System.Collections.Generic;

namespace ZenbeFen.idtm.JsonTypes
{
    /// <summary>
    /// idtmAppError class
    /// </summary>
    public class idtmAppError
    {
        /// <summary>
        /// error Id as defined in errorId
        /// </summary> 
        public errorId Id;

        /// <summary>
        /// error description - may contains formatting {0} that needs to be replaced by additional value while creating message
        /// </summary>
        public string description;
        

        #region Predefined errors

        /// <summary>
        /// These instances are shared and their fields are public and writable, so changing Id or
        /// description on one alters every later message built from it.
        /// </summary>
        public static readonly idtmAppError Undefined = new idtmAppError { Id = errorId.Undefined, description = "Undefined" };
        /// <summary>
        /// An entry with placeholders needs at least as many arguments when passed to LogMessage;
        /// extra arguments are ignored by string.Format.
        /// </summary>
        public static readonly idtmAppError ErrorCollectingPackageLocations = new idtmAppError { Id = errorId.ErrorCollectingPackageLocations, description = "Error collecting package locations '{0}'" };
        public static readonly idtmAppError DatabaseError = new idtmAppError { Id = errorId.DatabaseError, description = "Fetching of device types from database failed." };
        public static readonly idtmAppError DatabaseDoesNotContainAnyDeviceTypes = new idtmAppError { Id = errorId.DatabaseDoesNotContainAnyDeviceTypes, description = "Not any device types found in database" };
        public static readonly idtmAppError ListOfDeviceTypesToRemoveNotSpecified = new idtmAppError { Id = errorId.ListOfDeviceTypesToRemoveNotSpecified, description = "list of device types to remove not specified" };
        public static readonly idtmAppError Info = new idtmAppError { Id = errorId.Info, description = "Info message" };
        public static readonly idtmAppError CannotReadPackage = new idtmAppError { Id = errorId.CannotReadPackage, description = "Cannot read package" };
        public static readonly idtmAppError ErrorDeployingToCatalog = new idtmAppError { Id = errorId.ErrorDeployingToCatalog, description = "Error deploying to catalog" };
        public static readonly idtmAppError PackageReadingErrorPackageNotValid = new idtmAppError { Id = errorId.PackageReadingErrorPackageNotValid, description = "Cannot read package: package is not valid" };
        public static readonly idtmAppError PackageDoesNotContainDeviceTypes = new idtmAppError { Id = errorId.PackageDoesNotContainDeviceTypes, description = "Package does not contain device types" };
        public static readonly idtmAppError CommunicationProtocolNotFound = new idtmAppError { Id = errorId.CommunicationProtocolNotFound, description = "Communication protocol not found" };

        public static readonly idtmAppError PathNotFound = new idtmAppError { Id = errorId.PathNotFound, description = "Path not found '{0}'" };
        public static readonly idtmAppError NotValidDeviceTypeIdentifier = new idtmAppError { Id = errorId.NotValidDeviceTypeIdentifier, description = "Not valid device type identifier" };
        /// <summary>
        /// Its Id is errorId.NotFoundInDatabase rather than a value named after this field, so code
        /// comparing ids must test for NotFoundInDatabase.
        /// </summary>
        public static readonly idtmAppError DeviceTypeNotFoundInDatabase = new idtmAppError { Id = errorId.NotFoundInDatabase, description = "Not found in database" };
        public static readonly idtmAppError DeviceTypeInUse = new idtmAppError { Id = errorId.DeviceTypeInUse, description = "Device type is in use. Error deleting deployment location" };
        public static readonly idtmAppError ErrorDeletionFromCatalog = new idtmAppError { Id = errorId.ErrorDeletionFromCatalog, description = "Error Deleting from File System" };

        public static readonly idtmAppError ErrorGettingUipListFromDatabase = new idtmAppError { Id = errorId.ErrorGettingUipListFromDatabase, description = "Error getting UIP list from Database" };
        public static readonly idtmAppError ErrorGettingEddGuidVersion = new idtmAppError { Id = errorId.ErrorGettingEddGuidVersion, description = "Error getting Edd Guid version" };



        // Upgrade-specific error messages.
        public static readonly idtmAppError UpgradeFailedDeviceTypeAlreadyPresent = new idtmAppError { Id = errorId.UpgradeFailedDeviceTypeAlreadyPresent, description = "Device type (id='{0}', package version '{1}') is already present in database. Adding device type with the same id and package version '{2}' failed because major package version ({3}) is the same as in existing device type and package version {2} is not grater than package version {1} of existing device type" };

        // End of upgrade-specific error messages.

        public static readonly idtmAppError UnsupportedFdiTechnologyVersionMajor = new idtmAppError { Id = errorId.UnsupportedFdiTechnologyVersionMajor, description = "Device Package has FDI Technology Version '{0}'. Major '{1}' must be '{2}'" };
        // Package is out of allowed FDI Technology Version range
        public static readonly idtmAppError UnsupportedFdiTechnologyVersion = new idtmAppError { Id = errorId.UnsupportedFdiTechnologyVersion, description = "Device Package has FDI Technology Version '{0}', must have between '{1}' and '{2}'" };
        // Invalid fdi package version format
        public static readonly idtmAppError CannotParseFdiTechnologyVersion = new idtmAppError { Id = errorId.CannotParseFdiTechnologyVersion, description = "Cannot parse Device Package FDI Technology Version '{0}'" };
        // Device Revision List is emprty in edd
        public static readonly idtmAppError DeviceRevisionListIsEmpty = new idtmAppError { Id = errorId.DeviceRevisionListIsEmpty, description = "Device Revision List is empty" };
        // Failed to add package to User Packages folder
        public static readonly idtmAppError FailedToAddPackageToUserPackages = new idtmAppError { Id = errorId.FailedToAddPackageToUserPackages, description = "Error copying package to UserPackages folder '{0}'" };
        // Directory unavailable
        public static readonly idtmAppError FolderUserPackagesNotFound = new idtmAppError { Id = errorId.FolderUserPackagesNotFound, description = "Folder '{0}' not found" };
        // Failed to remove package from UserPackages folder
        public static readonly idtmAppError FailedToRemovePackageFromUserPackages = new idtmAppError { Id = errorId.FailedToRemovePackageFromUserPackages, description = "Error removing package from UserPackages folder '{0}'" };
        /// <summary>
        /// Expects one argument, filling '{0}'.
        /// </summary>
        public static readonly idtmAppError ReadonlyAttributeDetectedAndRemoved = new idtmAppError { Id = errorId.ReadonlyAttributeDetectedAndRemoved, description = "Readonly attribute detected and removed by package '{0}'" };
        #endregion
    }

    /// <summary>
    /// Flat log entry holding the error's numeric id, the level name and the final text.
    /// </summary>
    public class LogMessage
    {
        /// <summary>
        /// The int value of the errorId enum, not the enum itself.
        /// </summary>
        public int errorId;

        public string level;    
        public string text;

        /// <summary>
        /// Builds the text from the description and the arguments; the id always comes from an
        /// error entry, while the text may come from the arguments alone when there is no
        /// description.
        /// </summary>
        public LogMessage(LogLevel logLevel,idtmAppError idtmAppError, params object[] additionalTextArgs)
        {
            // A null error falls back to Undefined only for the id; the text check below still
            // tests the original parameter, so the text is not "Undefined".
            idtmAppError err = idtmAppError ?? ZenbeFen.idtm.JsonTypes.idtmAppError.Undefined;

            errorId = (int)err.Id;
            level = logLevel.ToString();

            // Without an error or description the text is the first argument's string; a null
            // array gives null text, while an empty array or a null first element throws.
            if ((idtmAppError == null) || (idtmAppError.description==null))
            {
                text = additionalTextArgs?[0].ToString();
            }
            else
            {
                // An empty array, which is what params passes when no extra arguments are given,
                // uses the description as it is, so placeholders stay literal; a null array makes
                // this comparison false and goes on to string.Format.
                if(additionalTextArgs?.Length == 0)
                {
                    text = (idtmAppError.description);
                }
                else
                {
                    // For example, PathNotFound with the argument "a" gives "Path not found 'a'";
                    // passing fewer arguments than the highest placeholder needs makes
                    // string.Format throw a FormatException.
                    text = (string.Format(idtmAppError.description, additionalTextArgs)); 
                }
            }
        }
    }

    #region result
    /// <summary>
    /// JsonResult class
    /// </summary> 
    public abstract class JsonResult
    {
    }

    /// <summary>
    /// JsonResultList class
    /// </summary>
    public sealed class JsonResultList : JsonResult
    {
        /// <summary>
        /// None of these fields are initialized here, so they remain null until whoever creates the
        /// result assigns them.
        /// </summary>
        public string header;
        public List<LogMessage> messages;
        public List<JsonDeviceType> packages;
    }
    #endregion

    /// <summary>
    /// Outcome of an add: log messages, the device types that were added, and one failure entry for
    /// each package that failed.
    /// </summary>
    public sealed class JsonResultAdd : JsonResult
    {
        public List<LogMessage> messages;
        public List<JsonDeviceType> added;
        public List<JsonFailingDetails> failed;

        public class JsonFailingDetails
        {
            public string package;
            public int errorId;
            public string errorDetails;
        }

        /// <summary>
        /// All three lists start empty so callers can append without null checks.
        /// </summary>
        public JsonResultAdd()
        {
            messages = new List<LogMessage>();
            added = new List<JsonDeviceType>();
            failed = new List<JsonFailingDetails>();
        }
    }


    /// <summary>
    /// Outcome of a remove, with each entry keyed by an EDD GUID string; a failure also carries
    /// text and a numeric error id.
    /// </summary>
    public class JsonResultRemove : JsonResult
    {
        public List<LogMessage> messages;
        public List<JsonResultRemoveSuccessDetails> removed;
        public List<JsonResultRemoveFailedDetails> failed;

        public class JsonResultRemoveSuccessDetails
        {
            public string EddGuid;
        }

        public class JsonResultRemoveFailedDetails
        {
            public string EddGuid;
            public string failure;
            public int errorId;
        }

        public JsonResultRemove()
        {
            messages = new List<LogMessage>();
            removed = new List<JsonResultRemoveSuccessDetails>();
            failed = new List<JsonResultRemoveFailedDetails>();
        }
    }

    /// <summary>
    /// Strings only, so numeric codes and versions arrive already formatted as text.
    /// </summary>
    public class JsonDeviceType
    {
        public string packageLocation;
        public string packageId;
        public string packageVersion;
        public string manufacturerName;
        public string manufacturerCode;
        public string deviceTypeGuid;
        public string deviceTypeName;
        public string deviceTypeCode;
        public string deviceTypeCommunicationProtocols;
        public string deviceTypeRevisionList;
        public string deploymentLocation;
    }
}
