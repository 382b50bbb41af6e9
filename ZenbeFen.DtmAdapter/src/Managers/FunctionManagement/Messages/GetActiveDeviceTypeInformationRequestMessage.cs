/*
 * A data contract request for the active device type information that declares no members of its
 * own.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages
{
    [DataContract]
    internal sealed class GetActiveDeviceTypeInformationRequestMessage : DtmRequestMessage
    {
    }
}
