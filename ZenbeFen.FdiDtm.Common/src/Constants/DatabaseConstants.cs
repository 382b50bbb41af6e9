/*
 * Shared constants for the SQLite database and its options. DatabaseConnectionStringProvider
 * parses SqlDatabaseDateTimeFormat with Enum.Parse into SQLiteDateFormats, so that value must keep
 * naming a member of that enum. It also sets Password only when a password is requested, so
 * changing either constant changes every connection string. The nested Options class holds string
 * keys for stored settings and builds one read-only SecureString once, during type initialization.
 */
using System.Security;

namespace ZenbeFen.FdiDtm.Common.Constants
{
    public static class DatabaseConstants
    {
        #region Public constants

        /// <summary>
        ///     Name of the database
        /// </summary>
        public const string DatabaseName = "6DDCA934-6119-443A-B5F9-FE5DBE0DFF08";

        /// <summary>
        ///     Name of the database that is used for backup and repair
        /// </summary>
        public const string DatabaseRepairName = DatabaseName;

        /// <summary>
        ///     Database's format for DateTime variables
        /// </summary>
        public const string SqlDatabaseDateTimeFormat = "ISO8601";

        /// <summary>
        ///     Database's format for DateTime variables
        /// </summary>
        public const string DateTimeFormat = "o";

        /// <summary>
        /// DatabaseConnectionStringProvider passes this as the SQLite connection password when
        /// usePassword is true; otherwise the password is left null.
        /// </summary>
        public const string Password = "DATABASE_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// CurrentDbVersion takes its major part from this value, so changing it moves that version
        /// too; for example, 1 gives 1.3.
        /// </summary>
        public const int MajorCoreVersion = 1;

        /// <summary>
        /// The version the catalog migration chain ends at (0.0 → 1.0 → 1.2 → 1.3).
        /// </summary>
        public static readonly System.Version CurrentDbVersion = new System.Version(MajorCoreVersion, 3);

        #endregion Public constants

        #region Nested classes

        public sealed class UipInfo
        {
            #region Constants

            public const string RuntimeHtml1 = "FdiHtml1";
            public const string RuntimeClr4 = ".NET Framework CLR4";

            #endregion Constants
        }

        public static class Options
        {
            #region Constants

            // Currently supported informations available
            public const string DtmManagerPassword = "DTM_MANAGER_PASSWORD";
            public const string UipExecutionUserName = "UIP_EXECUTION_USERNAME";
            public const string UipExecutionPassword = "UIP_EXECUTION_PASSWORD";
            public const string UipTempDataPath = "UIP_TEMP_DATA_PATH";
            public const string NoUipExecutionCredentials = "NO_UIP_EXECUTION_CREDENTIALS";

            // Values saved in table
            public const string DatabaseVersion = "VERSION";
            public const string DatabaseProductVersion = "PRODUCT_VERSION";

            // HART extensions
            public const string HartDelayedResponseDelay = "HART_DELAYED_RESPONSE_DELAY";
            public const string HartDelayedResponseTimeout = "HART_DELAYED_RESPONSE_TIMEOUT";

            // Default values available
            public const string DefaultUipRuntimeData = "UipRuntimeData";
            public const string DefaultNoUipExecutionCredentials = "1";

            /// <summary>
            /// Source characters for CK; because this is a const, it is available before CK's
            /// static initializer runs.
            /// </summary>
            private const string CKValue = "CK_PLACEHOLDER";

            public static readonly SecureString CK = CreateCK();

            #endregion Constants

            #region Static methods

            /// <summary>
            /// Copies CKValue one character at a time into a new SecureString and then seals it;
            /// for example, a three-character value gives Length 3.
            /// </summary>
            private static SecureString CreateCK()
            {
                var r = new SecureString();
                foreach (char c in CKValue)
                {
                    r.AppendChar(c);
                }

                // After sealing, any later AppendChar or Clear on this shared instance throws
                // InvalidOperationException. Because one instance serves every reader, disposing
                // it would break all later uses.
                r.MakeReadOnly();
                return r;
            }

            #endregion Static methods
        }

        #endregion Nested classes
    }
}
