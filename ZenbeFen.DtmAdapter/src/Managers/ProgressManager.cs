/*
 * Turns progress reports into outgoing progress events. ProgressCallback and UpdateProgress both
 * go through ForwardOnProgressEvent, which narrows the percentage to short and decides
 * cancelability. ShowProgress returns an FdtProgressUi bound to this manager and the given cancel
 * handler.
 */
using System;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.FdtLayer;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.DtmAdapter.ProtocolSupport;
using ZenbeFen.Infrastructure.LightInject;
using Fdt;
using Fdt.Frame.Ui;

namespace ZenbeFen.DtmAdapter.Managers
{
    sealed class ProgressManager : DtmAdapterServiceComponent
    {
        #region Fields
        private readonly Lazy<IOutgoingEventManager> _OutgoingEventManager;
        #endregion

        #region Instance lifetime

        public ProgressManager([Inject] IDtmAdapterEnvironment env
            , [Inject] Lazy<IOutgoingEventManager> outgoingEventManager) 
            : base(env)
        {
            _OutgoingEventManager = outgoingEventManager;
        }
        #endregion

        #region Properties

        private IOutgoingEventManager OutgoingEventManager => _OutgoingEventManager.Value;
        #endregion


        #region Methods

        public void ProgressCallback(ProgressInfo progressInfo, Object asyncState)
        {
            ForwardOnProgressEvent(progressInfo);
        }

        public IProgressUi ShowProgress(String message, CancelEventHandler cancelEventHandler)
        {
            // The message argument is not passed on; the UI object only receives this manager and
            // the cancel handler.
            FdtProgressUi progressUI = new FdtProgressUi(this, cancelEventHandler);

            return (progressUI as IProgressUi);
        }

        public void UpdateProgress(ProgressInfo progressInfo)
        {
            ForwardOnProgressEvent(progressInfo);
        }

        private void ForwardOnProgressEvent(ProgressInfo progressInfo)
        {
            short percentComplete = (short)progressInfo.PercentComplete;
            // Cancelable only strictly between 0 and 100: 0 and 100 give false, 50 gives true.
            bool isCancelable = (0 < percentComplete && percentComplete < 100);
            OutgoingEventManager.OnProgress(progressInfo.Message, percentComplete, isCancelable);
        }


        #endregion
    }
}
