/*
 * Message types that the DTM sends and receives, all defined as DataContract types. Requests carry
 * bus master parameters, UI edit-context delays, slow-communication results and dynamic function
 * id requests. Events announce closing a UI, toggling private dialogs, slow-communication
 * protector state and bus master parameter changes. Their state is set through constructors, and
 * most properties have private setters, so the serialized fields are the only way these values
 * change after creation.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.ProtocolSupport;

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
    /// <Summary>
    /// Used when parameter window wants to save profibus/profinet bus master settings.
    /// </Summary>
    [System.Runtime.Serialization.DataContract]
    internal class DtmSaveBusMasterParametersRequestMessage : Fdt.Dtm.DtmRequestMessage
    {
        /// <summary>
        /// Copies the entries into a new FdtList, so later adds or removes on the caller's list do
        /// not change the message; a null list throws from ForEach.
        /// </summary>
        public DtmSaveBusMasterParametersRequestMessage(Common.CommunicationProtocol protocolId, List<UiParameterData> parameters)
        {
            this.ProtocolId = protocolId;
            this.Parameters = new Fdt.FdtList<UiParameterData>();
            parameters.ForEach(p => Parameters.Add(p));
        }

        [System.Runtime.Serialization.DataMember]
        public Common.CommunicationProtocol ProtocolId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public Fdt.FdtList<UiParameterData> Parameters { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    internal class DtmSaveBusMasterParametersResponseMessage : Fdt.Dtm.DtmResponseMessage
    {
        /// <summary>
        /// Response without a payload; the save request is answered only by success or failure.
        /// </summary>
        public DtmSaveBusMasterParametersResponseMessage() {}

        /// <summary>
        /// Shared instance that handlers can return in place of a new empty response.
        /// </summary>
        internal static DtmSaveBusMasterParametersResponseMessage Empty = new DtmSaveBusMasterParametersResponseMessage();
    }

    /// <summary>
    /// Used when closing user interface.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    internal class DtmCloseUserInterfaceEventMessage : Fdt.Dtm.DtmEventMessage
    {
        /// <summary>
        /// The InstanceId names the DtmFunctionInstance whose UI is being closed.
        /// </summary>
        public DtmCloseUserInterfaceEventMessage(Guid instanceId)
        {
            this.InstanceId = instanceId;
        }

        [System.Runtime.Serialization.DataMember]
        public Guid InstanceId { get; private set; }
    }

    /// <summary>
    /// Used when UI has errors, while parameters are beeing committed and should remain open.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class DtmDelayClosingEditContextRequestMessage : Fdt.Dtm.DtmRequestMessage
    {
        /// <summary>
        /// DelayRequired tells the receiver whether the edit context of the given UI instance
        /// should stay open after a failed commit.
        /// </summary>
        public DtmDelayClosingEditContextRequestMessage(Guid instanceId, bool delayRequired)
        {
            this.InstanceId = instanceId;
            this.DelayRequired = delayRequired;
        }

        [System.Runtime.Serialization.DataMember]
        public Guid InstanceId { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool DelayRequired { get; private set; }
    }

    /// <summary>
    /// Used when FDI Func calls OpenDialog/OpenWindow.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    internal class DtmFunctionDynamicIdRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        /// <summary>
        /// Carries what is needed to ask for an id for a dialog or window opened by a device model
        /// function: its window type, entity name and online flag.
        /// </summary>
        public DtmFunctionDynamicIdRequestMessage(UiEngineWindowType windowType, string entityName, bool online)
        {
            this.WindowType = windowType;
            this.EntityName = entityName;
            this.Online = online;
        }

        [System.Runtime.Serialization.DataMember]
        public UiEngineWindowType WindowType { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string EntityName { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool Online { get; private set; }
    }

    /// <summary>
    /// "Private dialog" event.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    internal sealed class DtmPrivateDialogEnabledEventMessage : Fdt.Dtm.DtmEventMessage
    {
        /// <summary>
        /// Carries only the new on or off state of private dialogs.
        /// </summary>
        public DtmPrivateDialogEnabledEventMessage(bool privateDialogEnabled)
        {
            this.PrivateDialogEnabled = privateDialogEnabled;
        }

        [System.Runtime.Serialization.DataMember]
        public bool PrivateDialogEnabled { get; private set; }
    }

    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(SlowCommunicationProtectorArguments))]
    internal class DtmSlowCommunicationProtectorEventMessage: Fdt.Dtm.DtmEventMessage
    {
        /// <summary>
        /// The arguments go through CloneDataContract before they are stored; Show says whether the
        /// protector should be displayed or hidden.
        /// </summary>
        public DtmSlowCommunicationProtectorEventMessage(SlowCommunicationProtectorArguments slowCommunicationProtectorArguments, bool show)
        {
            this.SlowCommunicationProtectorArguments = slowCommunicationProtectorArguments.CloneDataContract();
            this.Show = show;

        }

        [System.Runtime.Serialization.DataMember]
        public SlowCommunicationProtectorArguments SlowCommunicationProtectorArguments { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool Show { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(SlowCommunicationProtectorResult))]
    internal class DtmSlowCommunicationProtectorRequestMessage: Fdt.Dtm.DtmRequestMessage
    {
        /// <summary>
        /// Carries the user's answer from the slow-communication protector back as a request.
        /// </summary>
        public DtmSlowCommunicationProtectorRequestMessage(SlowCommunicationProtectorResult slowCommunicationProtectorResult)
        {
            this.Result = slowCommunicationProtectorResult;

        }

        [System.Runtime.Serialization.DataMember]
        public SlowCommunicationProtectorResult Result { get; set; }
    }

    /// <Summary>
    /// Used when Generated device model changes profibus/profinet bus master settings.
    /// </Summary>
    [System.Runtime.Serialization.DataContract]
    public class DtmBusMasterParametersEventMessage : Fdt.Dtm.DtmEventMessage
    {
        /// <summary>
        /// Same copy into a new FdtList as the save request; DataContract deserialization does not
        /// run this constructor and fills Parameters directly.
        /// </summary>
        public DtmBusMasterParametersEventMessage(List<UiParameterData> parameters)
        {
            this.Parameters = new Fdt.FdtList<UiParameterData>();
            parameters.ForEach(p => Parameters.Add(p));
        }

        [System.Runtime.Serialization.DataMember]
        public Fdt.FdtList<UiParameterData> Parameters { get; set; }
    }
}
