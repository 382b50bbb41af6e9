using System;
using System.Reflection;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     This class contains the settings of the dtm header. Its properties are excluded from obfuscation.
    /// </summary>
    public class DtmHeaderSettings
    {
        #region Member variables

        /// <summary>
        /// Volatile makes the flag's latest value visible across threads without a lock; the colour
        /// properties have no such guarantee.
        /// </summary>
        private volatile bool _HeaderShowEvaluationBanner;

        #endregion Member variables

        #region Construction 

        /// <summary>
        ///     The header setting string is a semicolon separated list of the setting values.
        /// </summary>
        public DtmHeaderSettings(string headerSettings)
        {
            // The order of values in the string is fixed and must match the order of assignments
            // below. Fewer than 10 parts throws IndexOutOfRangeException; extra parts are ignored.
            string[] splittedHeaderSettings = headerSettings.Split(';');

            // Process every element of the headersettings
            int iActualHeaderSetting = 0;
            HeaderBackgroundColor = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            HeaderForegroundColor = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            EmbeddedNavBarBackgroundColor = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            EmbeddedNavBarForegroundColor = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            EmbeddedNavBarSelectedItemIndicatorColor = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            EmbeddedNavBarBreadcrumbButtonBackground = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            EmbeddedNavBarBreadcrumbButtonBackgroundMouseOver = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            EmbeddedNavBarBreadcrumbButtonBackgroundPressed = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            EmbeddedNavBarBreadcrumbButtonBackgroundDisabled = splittedHeaderSettings[iActualHeaderSetting++].Trim();
            // Convert.ToBoolean accepts only 'true' or 'false', in any case. Any other text throws
            // FormatException.
            HeaderShowEvaluationBanner = Convert.ToBoolean(splittedHeaderSettings[iActualHeaderSetting].Trim());
        }

        #endregion Construction 

        #region Properties

        /// <summary>
        ///     The background colour of the header control
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string HeaderBackgroundColor { get; set; }

        /// <summary>
        ///     The foreground colour of the header control
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string HeaderForegroundColor { get; set; }

        /// <summary>
        ///     The background colour of the embedded navigation bar in the DTM
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string EmbeddedNavBarBackgroundColor { get; set; }

        /// <summary>
        ///     The foreground colour of the embedded navigation bar in the DTM
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string EmbeddedNavBarForegroundColor { get; set; }

        /// <summary>
        ///     The colour of the selection indicator of the embedded navigation bar in the DTM
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string EmbeddedNavBarSelectedItemIndicatorColor { get; set; }

        /// <summary>
        ///     The background colour of the bread crumb button of the embedded navigation bar in the DTM
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string EmbeddedNavBarBreadcrumbButtonBackground { get; set; }

        /// <summary>
        ///     The background colour of the mouse over effekt of the bread crumb button of the embedded navigation bar in the DTM
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string EmbeddedNavBarBreadcrumbButtonBackgroundMouseOver { get; set; }

        /// <summary>
        ///     The background colour of the pressed bread crumb button of the embedded navigation bar in the DTM
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string EmbeddedNavBarBreadcrumbButtonBackgroundPressed { get; set; }

        /// <summary>
        ///     The background colour of the disabled bread crumb button of the embedded navigation bar in the DTM
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string EmbeddedNavBarBreadcrumbButtonBackgroundDisabled { get; set; }

        /// <summary>Whether the evaluation banner is shown in the header</summary>
        [Obfuscation(Exclude = true)]
        public bool HeaderShowEvaluationBanner
        {
            get => _HeaderShowEvaluationBanner;
            set => _HeaderShowEvaluationBanner = value;
        }

        #endregion Properties
    }
}
