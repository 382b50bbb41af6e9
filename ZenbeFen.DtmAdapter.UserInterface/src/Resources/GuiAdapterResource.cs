/*
 * Holds the WPF pack URI prefix for this assembly's Resources folder.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Resources
{
    #region


    #endregion

    internal static class GuiAdapterResource
    {
        public const string UriPath = "pack://application:,,,/ZenbeFen.DtmAdapter.UserInterface;component/Resources/";
    }
}
