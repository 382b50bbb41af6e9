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
    }
}
