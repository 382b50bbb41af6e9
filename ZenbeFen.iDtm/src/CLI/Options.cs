namespace ZenbeFen.iDtm.CLI
{
    public static class Options
    {
        /// <summary>
        /// Specifies path to DTM Data folder, containing database and catalog and others.
        /// </summary>
        public const string DtmDataShort = "d";
        /// <summary>
        /// Option names are given without dashes; the help texts show them with a leading double
        /// dash.
        /// </summary>
        public const string DtmDataLong  = "dtm-data";

        public const string DtmDataHelp = "option --d (--dtm-data) specifies path to dtm data folder, containing database and catalog and others.";

        /// <summary>
        /// Sets console output to JSON format.
        /// </summary>
        public const string JsonOutputShort = "j";
        public const string JsonOutputFull  = "json-output";

        public const string JsonOutputHelp = "option --j (--json-output) specifies default console output as JSON format.";
        
        
        /// <summary>
        /// Enables recursive search for files.
        /// </summary>
        public const string RecursiveSearchShort = "r";
        /// <summary>
        /// No help text is defined for this option or for the no-user option.
        /// </summary>
        public const string RecursiveSearchLong = "recursive";

        /// <summary>
        /// Disables copying deployed devices packages to UserPackages folder.
        /// </summary>
        public const string DisableCopyingToUserPackagesFolder = "no-user";
    }
}
