/*
 * A data contract response that carries the device type information, the user information and the
 * DTM root path back to the requester as serialized members.
 */
using ZenbeFen.DtmAdapter.Core;
using Fdt.Dtm;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages
{
    [DataContract]
    internal sealed class GetActiveDeviceTypeInformationResponseMessage : DtmResponseMessage
    {
        [DataMember]
        public DeviceTypeInfo DeviceTypeInfo
        {
            get;
            set;
        }

        [DataMember]
        public FdtUserInformation UserInformation
        {
            get;
            set;
        }

        [DataMember]
        public string DtmRootPath
        {
            get;
            set;
        }
    }
}
