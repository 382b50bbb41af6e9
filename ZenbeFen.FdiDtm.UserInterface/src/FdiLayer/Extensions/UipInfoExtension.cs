/*
 * Picks the window type for a UIP from its modality: modal UIPs open as a dialog and the others as
 * a window.
 */
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using Fdi.Ui;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer.Extensions
{
    static class UipInfoExtension
    {
        public static UiEngineWindowType GetWindowType(this IUipInfo uipInfo)
        {
            // A null uipInfo falls to true and so gets a dialog.
            switch (uipInfo?.IsModal??true)
            {
                case true:
                    return UiEngineWindowType.UipDialog;
                default:
                    return UiEngineWindowType.UipWindow;
            }
        }
    }
}
