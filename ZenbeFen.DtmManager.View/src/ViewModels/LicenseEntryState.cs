using ZenbeFen.DtmManager.Environment.CommonExtensions;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    /// <summary>
    /// The TextValue strings are what users see, so renaming a member does not change its displayed
    /// text.
    /// </summary>
    public enum LicenseEntryState
    {
        [TextValue("Existing")]
        Normal,

        [TextValue("Newly listed")]
        New,

        [TextValue("Used by device type")]
        Used,

        /// <summary>
        /// Another name of Normal; it carries no text, so Normal's is shown.
        /// </summary>
        NotUsed = Normal,
    }
}
