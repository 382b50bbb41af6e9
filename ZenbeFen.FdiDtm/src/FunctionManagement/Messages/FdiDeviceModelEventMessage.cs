/*
 * Defines the event messages of the device model side: an abstract base over the DTM event
 * message, a data-change callback that carries a subscription id with its change notifications,
 * and a builtin request that carries builtin arguments. The two concrete messages declare the same
 * long list of known types. This lets the data contract serializer rebuild FDI value objects whose
 * runtime type differs from the declared member type.
 */
using System.Runtime.Serialization;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
using EventMessage = Fdt.Dtm.DtmEventMessage;
using MessageKnownType = System.Runtime.Serialization.KnownTypeAttribute;

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
    /// <summary>
    /// Abstract with a protected constructor, so it serves only as a common base for device model
    /// events and adds no members of its own.
    /// </summary>
    [DataContract]
    internal abstract class FdiDeviceModelEventMessage : EventMessage
    {
        protected FdiDeviceModelEventMessage() { }
    }

    // The serializer accepts a runtime type that differs from a member's declared type only if
    // that type is listed here. Generics are listed only as closed types, so ArrayValue<DataValue>
    // is known but no other ArrayValue is, and a RangeValue over an absent element type such as
    // short would not be accepted. A new value type must be added here and also to the equal lists
    // on the builtin request and the write request messages.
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
    internal class FdiDeviceModelDataChangeCallbackEventMessage : FdiDeviceModelEventMessage
    {
        [DataMember]
        public SubscriptionId SubscriptionId { get; private set; }

        // Holds the notifications delivered under SubscriptionId. The constructor stores the
        // caller's list itself, so changes made to that list before serialization are carried
        // along.
        [DataMember]
        public FdiList<ChangeNotificationData> Values { get; private set; }
        public FdiDeviceModelDataChangeCallbackEventMessage(SubscriptionId subscriptionId,
            FdiList<ChangeNotificationData> values)
        {
            SubscriptionId = subscriptionId;
            Values = values;
        }
    }

    // Repeats the known-type list of the data-change callback message entry for entry. The two
    // lists must be kept in step, because a type that is known to one message class is not thereby
    // known to the other.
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
    internal class FdiDeviceModelBuiltinRequestEventMessage : FdiDeviceModelEventMessage
    {
        // The arguments of the builtin being requested. BuiltinArgs is also in the known-type list
        // above, which covers it wherever it is carried under a more general declared type.
        [DataMember]
        public BuiltinArgs BuiltinArgs { get; private set; }
        public FdiDeviceModelBuiltinRequestEventMessage(BuiltinArgs builtinArgs)
        {
            BuiltinArgs = builtinArgs;
        }
    }
}
