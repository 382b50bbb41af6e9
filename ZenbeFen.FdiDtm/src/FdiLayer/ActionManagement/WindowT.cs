/*
 * Extends LayoutT with an item list for XML serialization. WindowTItemList adds nothing to
 * LayoutItemsT, so the items follow that base type's shape.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class WindowT : LayoutT {
        
        /// <summary>
        /// Null until set, and then omitted from the written XML.
        /// </summary>
        private WindowTItemList itemListField;
        
        /// <remarks/>
        public WindowTItemList ItemList {
            get {
                return this.itemListField;
            }
            set {
                this.itemListField = value;
            }
        }
    }
}

#pragma warning restore 1591
