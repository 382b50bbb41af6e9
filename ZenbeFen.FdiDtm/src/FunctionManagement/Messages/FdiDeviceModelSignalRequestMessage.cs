/*
 * Declares the abstract base of the device model request messages, a data contract over the DTM
 * request message whose protected constructor lets only derived messages create instances.
 */
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using MessageKnownType = System.Runtime.Serialization.KnownTypeAttribute;
using System.Runtime.Serialization;
using SignalMessage = Fdt.Dtm.DtmRequestMessage;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement;

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
    [DataContract]
    internal abstract class FdiDeviceModelSignalRequestMessage : SignalMessage
    {
        protected FdiDeviceModelSignalRequestMessage() { }
    }
}
