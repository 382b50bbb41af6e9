/*
 * A data contract response whose only member, Result, reports the outcome and stays false unless
 * it is set.
 */
using System.Runtime.Serialization;
using Fdt.Dtm;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages
{
    [DataContract]
    internal sealed class OpenUiFunctionResponseMessage : DtmResponseMessage
    {
        public OpenUiFunctionResponseMessage()
        {
        }
        [DataMember]
        public bool Result
        {
            get;
            set;
        }
    }
}
