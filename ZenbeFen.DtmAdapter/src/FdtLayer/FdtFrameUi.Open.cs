using System;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using Fdt.Frame.Ui;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using ZenbeFen.FdiDtm.Core.Extensions;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    /// <summary>
    /// Opening and closing the DTM's user interfaces: an FDT 1.2 frame opens them as ActiveX controls on the DTM's
    /// request (IFdtActiveX), given the function call document of the UI function.
    /// </summary>
    internal sealed partial class FdtFrameUi
    {
        /// <summary>
        /// Asks the frame to open the control of <paramref name="function"/>; the operation fails when the frame refuses.
        /// </summary>
        private void OpenUiFunctionAsync(ManualDtmOperation context, UiFunction function)
        {
            var callDocument = new DtmFunctionCallDocument(function, null);
            if (OutgoingCallManager.OpenActiveXControlRequest(callDocument.ToXml()))
            {
                context.SetCompletedWithStateWorkaround();
            }
            else
            {
                context.SetException(new FdtOperationFailedException("The frame did not open the user interface function " + function.FunctionId));
            }
        }

        /// <summary>
        /// FDT 1.2 frames open controls only side by side with the frame: a modal function is opened the same way, and
        /// the result tells that it was opened.
        /// </summary>
        IAsyncResult IFrameUi.BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState) =>
            ((IFrameUi)this).BeginOpenDtmUi(function, callback, asyncState);

        FunctionResult IFrameUi.EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
            return new FunctionResult();
        }

        /// <summary>Asks the frame to close the control opened for <paramref name="invokeId"/>.</summary>
        IAsyncResult IFrameUi.BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            void ExecDelegate(ManualDtmOperation context)
            {
                if (OutgoingCallManager.CloseActiveXControlRequest(invokeId.ToString()))
                {
                    context.SetCompletedWithStateWorkaround();
                }
                else
                {
                    context.SetException(new FdtOperationFailedException("The frame did not close the user interface " + invokeId));
                }
            }

            return StartManual(
                nameof(IFrameUi) + "." + nameof(IFrameUi.BeginCloseDtmUi),
                ExG.Core.Exec,
                ExecDelegate,
                callback,
                asyncState);
        }

        void IFrameUi.EndCloseDtmUi(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }
    }
}
