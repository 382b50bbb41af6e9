/*
 * Constants that name each command-line option in short and long form. The help strings are built
 * from those same constants, so renaming an option also changes its help text.
 */
namespace ZenbeFen.idtm.CLI
{
    public static class Options
    {
        public const string DtmDataShort = "d";
        public const string DtmDataLong = "dtm-data";

        /// <summary>
        /// Joined at compile time, giving "option --d (--dtm-data) specifies path...".
        /// </summary>
        public const string DtmDataHelp = "option --" + DtmDataShort + " (--" + DtmDataLong +
                                          ") specifies path to dtm data folder, containing database and catalog and others.";

        public const string JsonOutputShort = "j";
        public const string JsonOutputFull = "json-output";

        public const string JsonOutputHelp = "option --" + JsonOutputShort + " (--" + JsonOutputFull +
                                             ") specifies default console output as JSON format.";

        public const string RecursiveSearchShort = "r";
        public const string RecursiveSearchLong = "recursive";
    }
}
