/*
 * Carries the parameters of a dynamic function request as a serializable message: the UI window
 * type, an entity's name, label and help text, and an online flag, all fixed by the constructor.
 */
using Fdt.Dtm;
using System.Runtime.Serialization;

namespace ZenbeFen.FdiDtm.FunctionManagement.Messages
{
    /// <summary>
    /// A DTM DynamicFunction Request Message.
    /// </summary>
    [DataContract]
    internal class DtmDynamicFunctionRequestMessage : DtmRequestMessage
    {
        public DtmDynamicFunctionRequestMessage(UiEngineWindowType windowType, string entityName, string entityLabel, string entityHelp, bool online)
        {
            this.WindowType = windowType;
            this.EntityName = entityName;
            this.EntityLabel = entityLabel;
            this.EntityHelp = entityHelp;
            this.Online = online;
        }

        /// <summary>
        /// Private setters keep these values read-only to other code, while the data contract
        /// serializer still fills them when a message is read back.
        /// </summary>
        [DataMember]
        public UiEngineWindowType WindowType { get; private set; }

        [DataMember]
        public string EntityName { get; private set; }

        [DataMember]
        public string EntityLabel { get; private set; }

        [DataMember]
        public string EntityHelp { get; private set; }

        [DataMember]
        public bool Online { get; private set; }
    }
}
