/*
 * Holds the COM ProgIds, class ids and type library id by which the interpreter DTM, its user
 * interface and the DTM adapter are named, grouped in nested static classes so each identifier is
 * reached through its owner.
 */
namespace ZenbeFen.InterpreterDtm
{
    public static class KnownComObject
    {
        public static class InterpreterDtm
        {
            /// <summary>
            /// Constants are copied into every assembly that uses them when it is compiled, so
            /// changing a ProgId or ClassId here needs those callers rebuilt; the static readonly
            /// names below are read at run time instead.
            /// </summary>
            public const string ProgId = "iDTM.FDI.1.8.101.0";
            public const string ClassId = "9B9110DE-8372-490F-80F8-496FF2C5ED5D";
            public static readonly string AssemblyName = "ZenbeFen.InterpreterDtm.dll";
            public static readonly string ClassName = "ZenbeFen.InterpreterDtm.Dtm";

            public static class UserInterface
            {
                public const string ProgId = "iDTM.FDIUI.1.8.101.0";
                public const string ClassId = "99DF3531-1EEB-4A80-BBA3-AF24605A54F3";
                public const string TypeLib = "3451A47D-8974-4A56-8E9F-8F515EDF16F2";
            }
        }

        public static class DtmAdapter
        {
            public const string ProgId = "iDTM.FDICORE.1.8.101.0";
            public const string ClassId = "5D4FB0AC-B3DC-432B-A210-249B67308E08";

            public static class UserInterface
            {
                public const string ProgId = "iDTM.FDIUICORE.1.8.101.0";
                public const string ClassId = "EAB52145-7B24-4FFB-BEED-40B6E1057007";
            }
        }

        public static class FullDtm
        {
            /// <summary>
            /// FullDtm carries only a ProgId, with no ClassId.
            /// </summary>
            public const string ProgId = "iDTM.FDI";
        }
    }
}
