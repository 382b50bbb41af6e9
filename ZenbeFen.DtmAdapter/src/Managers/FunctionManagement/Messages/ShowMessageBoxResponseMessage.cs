/*
 * A data contract response that returns the MessageBoxResult of a shown message box.
 */
using System.Runtime.Serialization;
using System.Windows;
using Fdt.Dtm;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages
{
    [DataContract]
    internal sealed class ShowMessageBoxResponseMessage : DtmResponseMessage
    {
        [DataMember]
        public MessageBoxResult Result
        {
            get;
            set;
        }
    }
}
