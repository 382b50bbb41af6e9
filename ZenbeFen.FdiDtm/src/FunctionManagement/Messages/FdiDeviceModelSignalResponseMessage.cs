/*
 * Defines the response to device model signals: a non-generic base with a shared empty instance,
 * and a generic subclass that wraps one typed SignalResult. The base gives the serializer its
 * known types through GetKnownType, which returns each listed result type plus the response closed
 * over each one.
 */
using System.Reflection;
using Fdt.Dtm;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
    [DataContract]
    [System.Runtime.Serialization.KnownType("GetKnownType")]
    internal class FdiDeviceModelSignalResponseMessage : DtmResponseMessage
    {
        public static readonly FdiDeviceModelSignalResponseMessage Empty = new FdiDeviceModelSignalResponseMessage();
        /// <summary>
        /// The full namespace prefix is needed because this field's name hides the KnownTypes
        /// class. For result types X and Y the array holds X, Y, then the response closed over X
        /// and the response closed over Y.
        /// </summary>
        private static readonly Type[] KnownTypes = global::ZenbeFen.FdiDtm.FunctionManagement.Messages.KnownTypes.FdiDeviceModelSignalResultMessageTypes.Concat(
            global::ZenbeFen.FdiDtm.FunctionManagement.Messages.KnownTypes.FdiDeviceModelSignalResultMessageTypes.Select(
                x => typeof(FdiDeviceModelSignalResponseMessage<>).MakeGenericType(x))).ToArray();
        protected FdiDeviceModelSignalResponseMessage() { }

        /// <summary>
        /// The KnownType attribute looks this method up by its name string, so renaming the method
        /// breaks serialization.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static Type[] GetKnownType()
        {
            return KnownTypes;
        }
    }

    [DataContract]
    internal class FdiDeviceModelSignalResponseMessage<TSignalResult> : FdiDeviceModelSignalResponseMessage
    {
        /// <summary>
        /// A response whose TSignalResult is missing from the result list is not among the base's
        /// known types.
        /// </summary>
        [DataMember]
        public TSignalResult SignalResult { get; private set; }
        public FdiDeviceModelSignalResponseMessage(TSignalResult signalResult)
        {
            SignalResult = signalResult;
        }
    }
}
