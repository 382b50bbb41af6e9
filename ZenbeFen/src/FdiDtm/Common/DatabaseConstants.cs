using System;
using System.Security;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// This static class contains constants used by the database.
    /// </summary>
    public static class DatabaseConstants
    {
        /// <summary>
        /// The name of the core/device manager database.
        /// </summary>
        public const string DatabaseName = "6DDCA934-6119-443A-B5F9-FE5DBE0DFF08";

        /// <summary>
        /// The name of the database that contains installation information in case of deployment error.
        /// </summary>
        public const string DatabaseRepairName = "6DDCA934-6119-443A-B5F9-FE5DBE0DFF08";

        /// <summary>
        /// The date time format of a SQL server.
        /// </summary>
        public const string SqlDatabaseDateTimeFormat = "ISO8601";

        /// <summary>
        /// The date time format (ROUND-TRIP).
        /// </summary>
        public const string DateTimeFormat = "o";

        /// <summary>
        /// Password to open the FDI device manager database.
        /// </summary>
        public const string Password = "<database-password>";

        /// <summary>
        /// The major database version of the core (higher number means the software is outdated).
        /// </summary>
        public const int MajorCoreVersion = 1;

        /// <summary>
        /// The current database version.
        /// </summary>
        public static readonly Version CurrentDbVersion = new Version(DatabaseConstants.MajorCoreVersion, 3);

        /// <summary>
        /// The table with meta information.
        /// </summary>
        public static class Options 
        {
            /// <summary>
            /// The password of the DTM manager.
            /// </summary>
            public const string DtmManagerPassword = "DTM_MANAGER_PASSWORD";

            /// <summary>
            /// The username used by UIP.
            /// </summary>
            public const string UipExecutionUserName = "UIP_EXECUTION_USERNAME";

            /// <summary>
            /// The password used by UIP.
            /// </summary>
            public const string UipExecutionPassword = "UIP_EXECUTION_PASSWORD";

            /// <summary>
            /// The path to the temporary data folder of UIPs.
            /// </summary>
            public const string UipTempDataPath = "UIP_TEMP_DATA_PATH";

            /// <summary>
            /// TRUE means no credentials are present and authentication interface confirmation does not need to be skipped.
            /// </summary>
            public const string NoUipExecutionCredentials = "NO_UIP_EXECUTION_CREDENTIALS";
            
            /// <summary>
            /// The database version.
            /// </summary>
            public const string DatabaseVersion = "VERSION";

            /// <summary>
            /// The database product version.
            /// </summary>
            public const string DatabaseProductVersion = "PRODUCT_VERSION";

            /// <summary>
            /// The delay to wait to send the next message to the device after device returned delayed response.
            /// Measured in milliseconds.
            /// </summary>
            public const string HartDelayedResponseDelay = "HART_DELAYED_RESPONSE_DELAY";
            
            /// <summary>
            /// The maximum time to wait for a delayed response before the hart communicator reports a timeout.
            /// Measured in milliseconds.
            /// </summary>
            public const string HartDelayedResponseTimeout = "HART_DELAYED_RESPONSE_TIMEOUT";

            /// <summary>
            /// The default folder name used to store UIP runtime java script data
            /// </summary>
            public const string DefaultUipRuntimeData = "UipRuntimeData";

            /// <summary>
            /// Default UIP runtime credentials.
            /// </summary>
            public const string DefaultNoUipExecutionCredentials = "1";

            /// <summary>
            /// The project-specific key.
            /// </summary>
            public static readonly SecureString CK;

            /// <summary>
            /// The key is copied into a read-only SecureString once, when the class is first used.
            /// </summary>
            static Options()
            {
                CK = new SecureString();
                foreach (char keyChar in "<project-key>")
                {
                    CK.AppendChar(keyChar);
                }
                // After MakeReadOnly, any attempt to change the key throws.
                CK.MakeReadOnly();
            }
        }

        /// <summary>
        /// Contains constants to identify UIP runtimes.
        /// </summary>
         public sealed class UipInfo
        {
            /// <summary>
            /// The uip has been created with the FdiHtml1 runtime.
            /// </summary>
            public const string RuntimeHtml1 = "FdiHtml1";

            /// <summary>
            /// The uip has been created with the .NET Framework CLR4 runtime.
            /// </summary>
            public const string RuntimeClr4 = ".NET Framework CLR4";
        }
    }
}
