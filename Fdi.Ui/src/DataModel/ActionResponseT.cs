/*
 * Wraps one answer of the user interface to an action request, serialized with XmlSerializer; Item
 * holds the answer and ItemElementName says which answer it is.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The answer of the user interface to an action request. (UID schema type ActionResponseT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ActionResponseT {
        
        /// <summary>
        /// Six element names share ResponseT, so the runtime type cannot tell them apart; the
        /// serializer takes the element name from ItemElementName instead, and on reading fills
        /// ItemElementName from the element it found.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("AbortResponse", typeof(ResponseT))]
        [System.Xml.Serialization.XmlElementAttribute("AbortingNotificationConfirmation", typeof(ResponseT))]
        [System.Xml.Serialization.XmlElementAttribute("AcknowledgementResponse", typeof(ResponseT))]
        [System.Xml.Serialization.XmlElementAttribute("DelayMessageResponse", typeof(ResponseT))]
        [System.Xml.Serialization.XmlElementAttribute("InfoResponse", typeof(ResponseT))]
        [System.Xml.Serialization.XmlElementAttribute("InputResponse", typeof(InputResponseT))]
        [System.Xml.Serialization.XmlElementAttribute("ParameterInputResponse", typeof(ResponseT))]
        [System.Xml.Serialization.XmlElementAttribute("SelectionResponse", typeof(SelectionResponseT))]
        [System.Xml.Serialization.XmlElementAttribute("UidResponse", typeof(UidResponseT))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item { get; set; }

        /// <summary>
        /// Kept out of the XML itself; set it together with Item, because a name whose listed type
        /// does not match Item's type fails serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ActionResponseType ItemElementName { get; set; }
    }
}
