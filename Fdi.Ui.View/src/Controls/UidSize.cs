namespace Fdi.Ui.View.Controls
{
    /// <summary>
    /// The UID size classes of an item's width and height (from SizeT of the UID), which the panels
    /// turn into column spans and height units.
    /// </summary>
    public enum UidSize
    {
        XXX_SMALLL,
        XX_SMALL,
        X_SMALL,
        SMALL,
        MEDIUM,
        LARGE,
        X_LARGE,
        XX_LARGE
    }
}
