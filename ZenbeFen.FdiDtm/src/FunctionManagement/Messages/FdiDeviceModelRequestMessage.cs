/*
 * Defines serializable request messages for device model operations: browsing a node, creating,
 * filling, emptying and deleting subscriptions, reading and writing attributes, completing a
 * builtin and creating an edit context. Every class derives from the abstract signal request
 * message, takes all its values in the constructor and exposes them as data members. Most members
 * have private setters and so are set only by the constructor or by the serializer. The write
 * request is the exception: its variables and error flag can also be reassigned after
 * construction.
 */
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using MessageKnownType = System.Runtime.Serialization.KnownTypeAttribute;
using System;
using System.Runtime.Serialization;
using SignalMessage = Fdt.Dtm.DtmRequestMessage;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement;

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
    /// <summary>
    /// Asks for a browse of the node given by NodeSpecifier within the given edit context.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelBrowseRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public EditContextReference EditContext { get; private set; }
        [DataMember]
        public NodeSpecifier NodeSpecifier { get; private set; }

        public FdiDeviceModelBrowseRequestMessage(EditContextReference editContext, NodeSpecifier nodeSpecifier)
        {
            EditContext = editContext;
            NodeSpecifier = nodeSpecifier;
        }
    }

    /// <summary>
    /// Requests a new subscription in an edit context. The caller supplies both the requested
    /// update rate and the SubscriptionId, so the id exists before the subscription does.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelCreateSubscriptionRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public EditContextReference EditContext { get; private set; }
        [DataMember]
        public uint RequestedUpdateRate { get; private set; }
        [DataMember]
        public SubscriptionId SubscriptionId { get; private set; }
        public FdiDeviceModelCreateSubscriptionRequestMessage(EditContextReference editContext, uint requestedUpdateRate, SubscriptionId subscriptionId)
        {
            EditContext = editContext;
            RequestedUpdateRate = requestedUpdateRate;
            SubscriptionId = subscriptionId;
        }
    }

    /// <summary>
    /// Derives from the request base like the messages around it. It pairs a SubscriptionId with a
    /// RevisedUpdateRate instead of a requested rate, and the constructor fixes both.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelBeginCreateSubscriptionMessageResult : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public uint RevisedUpdateRate { get; private set; }
        [DataMember]
        public SubscriptionId SubscriptionId { get; private set; }
        public FdiDeviceModelBeginCreateSubscriptionMessageResult(uint revisedUpdateRate, SubscriptionId subscriptionId)
        {
            RevisedUpdateRate = revisedUpdateRate;
            SubscriptionId = subscriptionId;
        }
    }

    /// <summary>
    /// Holds only the SubscriptionId and also derives from the request base.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelBeginDeleteSubscriptionMessageResult : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public SubscriptionId SubscriptionId { get; private set; }
        public FdiDeviceModelBeginDeleteSubscriptionMessageResult(SubscriptionId subscriptionId)
        {
            SubscriptionId = subscriptionId;
        }
    }

    /// <summary>
    /// Names the monitored items in MonitoredItemsToAdd for the subscription with SubscriptionId.
    /// ReturnInnerErrorInfo is carried as a plain flag for the receiver.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelSubscribeRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public SubscriptionId SubscriptionId { get; private set; }
        [DataMember]
        public FdiList<MonitoredItemSpecifier> MonitoredItemsToAdd { get; private set; }
        [DataMember]
        public bool ReturnInnerErrorInfo { get; private set; }
        public FdiDeviceModelSubscribeRequestMessage(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd, bool returnInnerErrorInfo)
        {
            SubscriptionId = subscriptionId;
            MonitoredItemsToAdd = monitoredItemsToAdd;
            ReturnInnerErrorInfo = returnInnerErrorInfo;
        }
    }

    /// <summary>
    /// Names the monitored items to remove by their MonitoredItemId values, not by the specifiers
    /// that the subscribe request carries.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelUnsubscribeRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public SubscriptionId SubscriptionId { get; private set; }
        [DataMember]
        public FdiList<MonitoredItemId> MonitoredItemIds { get; private set; }
        public FdiDeviceModelUnsubscribeRequestMessage(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds)
        {
            SubscriptionId = subscriptionId;
            MonitoredItemIds = monitoredItemIds;
        }
    }

    /// <summary>
    /// Carries no edit context, so the SubscriptionId is all that this message gives to identify
    /// the subscription to delete.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelDeleteSubscriptionRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public SubscriptionId SubscriptionId { get; private set; }
        public FdiDeviceModelDeleteSubscriptionRequestMessage(SubscriptionId subscriptionId)
        {
            SubscriptionId = subscriptionId;
        }
    }

    /// <summary>
    /// Lists in AttributesToRead what to read within an edit context. MaxAge is carried as a plain
    /// uint and ReturnInnerErrorInfo as a flag, and the receiver interprets both.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelReadRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public EditContextReference EditContext { get; private set; }
        [DataMember]
        public FdiList<ReadSpecifier> AttributesToRead { get; private set; }
        [DataMember]
        public bool ReturnInnerErrorInfo { get; private set; }
        [DataMember]
        public uint MaxAge { get; private set; }
        public FdiDeviceModelReadRequestMessage(EditContextReference editContext, FdiList<ReadSpecifier> attributesToRead, bool returnInnerErrorInfo, uint maxAge)
        {
            EditContext = editContext;
            AttributesToRead = attributesToRead;
            ReturnInnerErrorInfo = returnInnerErrorInfo;
            MaxAge = maxAge;
        }
    }

    // The only request in this file with a known-type list, which is the same list the device
    // model event messages use. A value type that is sent in a write and is absent from the list
    // would not be accepted by the serializer.
    [DataContract]
    [MessageKnownType(typeof(IntValue))]
    [MessageKnownType(typeof(ByteValue))]
    [MessageKnownType(typeof(UIntValue))]
    [MessageKnownType(typeof(LongValue))]
    [MessageKnownType(typeof(ULongValue))]
    [MessageKnownType(typeof(StringValue))]
    [MessageKnownType(typeof(EUInfoValue))]
    [MessageKnownType(typeof(BooleanValue))]
    [MessageKnownType(typeof(SByteValue))]
    [MessageKnownType(typeof(DoubleValue))]
    [MessageKnownType(typeof(FloatValue))]
    [MessageKnownType(typeof(ShortValue))]
    [MessageKnownType(typeof(ArrayValue<DataValue>))]
    [MessageKnownType(typeof(RangeValue<bool>))]
    [MessageKnownType(typeof(RangeValue<double>))]
    [MessageKnownType(typeof(RangeValue<byte>))]
    [MessageKnownType(typeof(RangeValue<EnumEntry>))]
    [MessageKnownType(typeof(RangeValue<EUInfo>))]
    [MessageKnownType(typeof(RangeValue<System.DateTime>))]
    [MessageKnownType(typeof(RangeValue<byte[]>))]
    [MessageKnownType(typeof(RangeValue<string>))]
    [MessageKnownType(typeof(RangeValue<float>))]
    [MessageKnownType(typeof(RangeValue<ulong>))]
    [MessageKnownType(typeof(RangeValue<long>))]
    [MessageKnownType(typeof(RangeValue<uint>))]
    [MessageKnownType(typeof(RangeValue<int>))]
    [MessageKnownType(typeof(RangeValue<System.TimeSpan>))]
    [MessageKnownType(typeof(UShortValue))]
    [MessageKnownType(typeof(NullValue))]
    [MessageKnownType(typeof(EnumValue))]
    [MessageKnownType(typeof(DateTimeValue))]
    [MessageKnownType(typeof(TimeSpanValue))]
    [MessageKnownType(typeof(BinaryValue))]
    [MessageKnownType(typeof(SubscriptionId))]
    [MessageKnownType(typeof(NodeSpecifier))]
    [MessageKnownType(typeof(MonitoredItemId))]
    [MessageKnownType(typeof(ChangeNotificationData))]
    [MessageKnownType(typeof(BuiltinArgs))]
    [MessageKnownType(typeof(InvokeId))]
    [MessageKnownType(typeof(System.Guid))]
    [MessageKnownType(typeof(FdiLayer.EditContextReference))]
    internal class FdiDeviceModelWriteRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public EditContextReference EditContext { get; private set; }
        // Unlike every other member in this file, VariablesToWrite and ReturnInnerErrorInfo have
        // public setters. Code that holds the message can therefore replace the list or the flag
        // after construction and before serialization.
        [DataMember]
        public FdiList<WriteSpecifier> VariablesToWrite { get; set; }
        [DataMember]
        public bool ReturnInnerErrorInfo { get; set; }
        public FdiDeviceModelWriteRequestMessage(EditContextReference editContext, FdiList<WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo)
        {
            EditContext = editContext;
            VariablesToWrite = variablesToWrite;
            ReturnInnerErrorInfo = returnInnerErrorInfo;
        }
    }

    /// <summary>
    /// Pairs a transaction Guid with an ActionResponse. The Guid is the only key this message
    /// offers for matching the response to anything else.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelBuiltinCompletionRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public Guid TransactionId { get; private set; }
        [DataMember]
        public ActionResponse Response { get; private set; }
        public FdiDeviceModelBuiltinCompletionRequestMessage(Guid transactionId, ActionResponse response)
        {
            TransactionId = transactionId;
            Response = response;
        }
    }
    /// <summary>
    /// Asks for a new edit context under ParentEditContext, tagged with the instance Guid that the
    /// caller supplies.
    /// </summary>
    [DataContract]
    internal class FdiDeviceModelCreateEditContextRequestMessage : FdiDeviceModelSignalRequestMessage
    {
        [DataMember]
        public EditContextReference ParentEditContext { get; private set; }
        [DataMember]
        public Guid InstanceId { get; private set; }

        public FdiDeviceModelCreateEditContextRequestMessage(EditContextReference parentEditContext, Guid instanceId)
        {
            ParentEditContext = parentEditContext;
            InstanceId = instanceId;
        }
    }
}
