/*
 * A data contract request carrying the settings of a System.Windows message box as serialized
 * members: the text, the caption, the button set, the icon and the result that is preselected.
 */
using System.Runtime.Serialization;
using System.Windows;
using Fdt.Dtm;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages
{
    [DataContract]
    internal sealed class ShowMessageBoxRequestMessage : DtmRequestMessage
    {
        [DataMember]
        public string MessageBoxText
        {
            get;
            set;
        }

        [DataMember]
        public string Caption
        {
            get;
            set;
        }

        [DataMember]
        public MessageBoxButton Button
        {
            get;
            set;
        }

        [DataMember]
        public MessageBoxImage Icon
        {
            get;
            set;
        }

        /// <summary>
        /// The preselected result uses the same MessageBoxResult type that
        /// ShowMessageBoxResponseMessage returns.
        /// </summary>
        [DataMember]
        public MessageBoxResult DefaultResult
        {
            get;
            set;
        }
    }
}
