/*
 * Resolve choices: confirm, overwrite or upgrade; None, zero, is the default.
 */
namespace ZenbeFen.DtmManager.View.ViewModels.Import
{
    public enum ResolveStateType
    {
        None,

        Confirm,

        Overwrite,
        Upgrade,
    }
}
