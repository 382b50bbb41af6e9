/*
 * Wraps one request that a running action sends to the user interface, read and written with
 * XmlSerializer in the client namespace; the request itself sits in Item as an object.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A request of a running action to the user interface. (UID schema type ActionRequestT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ActionRequestT {
        
        /// <summary>
        /// Every listed type is distinct, so the serializer picks the element name from Item's
        /// runtime type, and on reading sets Item to an instance of the matching type; a type not
        /// in this list makes serialization fail.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("UidRequest", typeof(UidRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("InfoRequest", typeof(InfoRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("AbortRequest", typeof(AbortRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("AcknowledgementRequest", typeof(AcknowledgementRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("DelayMessageRequest", typeof(DelayMessageRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("SelectionRequest", typeof(SelectionRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("InputRequest", typeof(InputRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("ParameterInputRequest", typeof(ParameterInputRequestT))]
        [System.Xml.Serialization.XmlElementAttribute("AbortingNotification", typeof(AbortingNotificationT))]
        public object Item { get; set; }
    }
}
