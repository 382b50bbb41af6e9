/*
 * A data contract request that carries the UiFunction to open as its only serialized member.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;
using Fdt.Dtm.Functions;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages
{
    [DataContract]
    internal sealed class OpenUiFunctionRequestMessage : DtmRequestMessage
    {
        [DataMember]
        public UiFunction Function
        {
            get;
            set;
        }
    }
}
