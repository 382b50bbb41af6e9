/*
 * Marks a dragged item as a package (zero, the default) or license.
 */
namespace ZenbeFen.DtmManager.View.Helpers
{
    public enum DraggedEntityType
    {
        Package,
        License,
    }
}
