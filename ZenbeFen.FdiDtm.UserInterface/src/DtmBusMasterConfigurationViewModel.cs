using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using Fdi.Ui.Common;
using Fdi.Ui.View;
using Fdt;
using Fdt.Datatypes;
using Fdt.Deployment;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Ui;

namespace ZenbeFen.FdiDtm.UserInterface
{
    /// <summary>
    /// UI function of the DTM - manufacturer-specific implementation.
    /// </summary>
    [DtmUserInterfaceFunction(7)]
    [DtmUserInterfaceFunctionControl(UiControlType.DocumentTarget)]
    public sealed class DtmBusMasterConfigurationViewModel : GuiFunctionViewModel
    {
        List<UiParameterData> InitialSlotData { get; set; }

        public List<UiParameterData> SlotData { get; set; }

        /// <summary>
        /// Gets or sets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Gets a value indicating whether DTM UI function detects provides its content to the user in online or offline mode.
        /// </summary>
        /// <value>
        /// DTM UI function operation mode.
        /// </value>
        public override UiOperationMode OperationMode { get { return UiOperationMode.OnlineOnly; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmBusMasterConfigurationViewModel"/> class.
        /// </summary>
        public DtmBusMasterConfigurationViewModel()
        {
            RegisterDtmEventMessageHandler<DtmBusMasterParametersEventMessage>((message, asyncState, cancellationToken)
                => OnUiParametrization(message, asyncState, cancellationToken));
        }

        /// <summary>
        /// Creates UI control that will be presented to the user.
        /// </summary>
        /// <returns>
        /// Created UI control.
        /// </returns>
        protected override IGuiFunctionView CreateControl()
        {
            return new DtmBusMasterConfigurationView
            {
                DataContext = this
            };
        }
        /// <summary>
        /// Initializes the presentation for editable, interactive mode.
        /// In addition to this method the <see cref="GuiFunctionViewModel.OperationMode"/> property needs
        /// to be overridden and return the proper value. By default the edit mode is allowed only when device
        /// is connected. To override this behavior, override the <see cref="InitializeOfflineContent"/> method and
        /// in it set the required content instead. Note, the Close action is automatically configured in this
        /// method.
        /// </summary>
        protected override void InitializeEditContext()
        {
            SetProperty(() => SaveCommand, new DelegateCommand(_ => SaveData(GetChangedUiParameters())));
            SetupCloseStandardAction();
            base.InitializeEditContext();
        }

        private List<UiParameterData> GetChangedUiParameters()
        {
            if (SlotData == null || InitialSlotData == null)
            {
                return new List<UiParameterData>();
            }

            return
                SlotData
                    .Where(sd =>
                    {
                        var isd = InitialSlotData.Single(isd1 => isd1.Id == sd.Id);

                        return isd.IsLocked != sd.IsLocked || isd.SelectedId != sd.SelectedId;
                    })
                    .ToList();
        }

        private void SaveData(List<UiParameterData> uiParameterData)
            {
            if (!uiParameterData.Any())
                {
                return;
                }

            var request = new DtmSaveBusMasterParametersRequestMessage(CommunicationProtocol.Profibus, uiParameterData);

            DtmUiMessaging.BeginSendMessages(new FdtList<DtmRequestMessage>() { request },
                (progressInfo, state) => { },
                (handle) => { DtmUiMessaging.EndSendMessages(handle); }, null);
            }

        /// <summary>
        /// Processes UI Parametrization event message by displaying received parameters.
        /// </summary>
        /// Response to <see cref="DtmBusMasterParametersEventMessage"/>.
        /// <param name="message">The parametrizaion event object containing the parameter data.</param>
        /// <param name="context">The DTM asynchronous context of operation.</param>
        /// <param name="cancellationToken">The flag indicating the cancellation request from host.</param>
        public void OnUiParametrization(DtmEventMessage message, ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            if (message is DtmBusMasterParametersEventMessage)
            {
                var evtMessage = (DtmBusMasterParametersEventMessage)message;
                var slotData = evtMessage.Parameters;

                InitialSlotData = slotData.Select(sd => sd.Clone()).ToList();

                SetProperty(() => SlotData, slotData);
            }

            context.SetCompletedWithStateWorkaround();
        }
    }
}
