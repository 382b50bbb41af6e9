using Fdt;
using Fdt.Dtm.Functions;

namespace ZenbeFen.FdiDtm.UserInterface.ViewModel.Extensions
{
    /// <summary>
    /// Offers a GUI function's actions to the frame. While the function is closing the frame may already have
    /// closed it and refuse with FdtInvalidStateException; that refusal is ignored then.
    /// </summary>
    internal static class GuiFunctionViewModelExtensions
    {
        public static void SetStandardActionsAndIgnoreFdtInvalidStateExceptionOnClosing(this IGuiFunctionViewModel viewModel, FdtList<StandardActionItem> standardActions)
        {
            try
            {
                viewModel.Function.SetStandardActions(standardActions);
            }
            catch (FdtInvalidStateException) when (viewModel.IsClosing)
            {
            }
        }

        public static void SetCustomActionsAndIgnoreFdtInvalidStateExceptionOnClosing(this IGuiFunctionViewModel viewModel, FdtList<ApplicationSpecificActionItem> customActions)
        {
            try
            {
                viewModel.Function.SetApplicationSpecificActions(customActions);
            }
            catch (FdtInvalidStateException) when (viewModel.IsClosing)
            {
            }
        }
    }
}
