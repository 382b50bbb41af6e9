/*
 * Defines region identifiers for the view layer as static strings, grouped per screen area. Each
 * value is a fresh GUID string created once per process during type initialization. The names are
 * therefore distinct from one another but change with every run. Code must refer to the fields
 * rather than copied literals, and the values must not be persisted.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class DisplayDataRegionNames
    {
        #region Properties

        /// <summary>
        /// Distinct GUIDs keep these regions from colliding with same-named regions in other
        /// classes, such as the MainRegion fields.
        /// </summary>
        public static readonly string ToolbarRegion = Guid.NewGuid().ToString();

        public static readonly string ContentRegion = Guid.NewGuid().ToString();
        
        #endregion
    }

    internal static class ToolbarRegionNames
    {
        #region Properties

        public static readonly string MainRegion = Guid.NewGuid().ToString();

        #endregion
    }

    internal static class OptionsMenuRegionNames
    {
        #region Properties

        public static readonly string MainRegion = Guid.NewGuid().ToString();

        #endregion
    }

    internal static class LoginRegionNames
    {
        public static readonly string MainRegion = Guid.NewGuid().ToString();
        public static readonly string ContentRegion = Guid.NewGuid().ToString();
    }

    internal static class ContentRegionNames
    {
        #region Properties

        public static readonly string MainRegion = Guid.NewGuid().ToString();

        public static readonly string BottomRegion = Guid.NewGuid().ToString();

        public static readonly string LeftRegion = Guid.NewGuid().ToString();

        public static readonly string RightRegion = Guid.NewGuid().ToString();
        
        #endregion
    }

    internal static class DialogRegionNames
    {
        #region Properties

        public static readonly string MainRegion = Guid.NewGuid().ToString();
        
        #endregion
    }
}
