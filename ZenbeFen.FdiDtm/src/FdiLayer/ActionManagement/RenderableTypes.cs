#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client", IncludeInSchema=false)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.SerializableAttribute()]
    public enum RenderableTypes {
        
        /// <remarks/>
        Action,
        
        /// <remarks/>
        Chart,
        
        /// <remarks/>
        ColumnBreak,
        
        /// <remarks/>
        Dialog,
        
        /// <remarks/>
        EditDisplay,
        
        /// <remarks/>
        Graph,
        
        /// <remarks/>
        Grid,
        
        /// <remarks/>
        Group,
        
        /// <remarks/>
        Image,
        
        /// <remarks/>
        Menu,
        
        /// <remarks/>
        NoStyle,
        
        /// <remarks/>
        Page,
        
        /// <remarks/>
        Parameter,
        
        /// <remarks/>
        Plugin,
        
        /// <remarks/>
        RowBreak,
        
        /// <remarks/>
        Separator,
        
        /// <remarks/>
        Table,
        
        /// <remarks/>
        Text,
        
        /// <remarks/>
        Window,
    }
}

#pragma warning restore 1591
