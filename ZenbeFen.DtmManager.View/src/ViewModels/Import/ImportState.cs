/*
 * Import progress states; None is zero, the default value.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    public enum ImportState
    {
        None,

        InProgress,
        Completed,
    }
}
