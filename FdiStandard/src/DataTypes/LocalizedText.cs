using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates text and a locale string for UI localization.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class LocalizedText : Fdi.FdiDataType<LocalizedText>
    {
        [DataMember( IsRequired = true )]
        public string Text { get; set; }

        [DataMember( IsRequired = true )]
        public string Locale { get; set; }

        /// <summary>
        /// Both text and locale are required, so a null in either fails Verify.
        /// </summary>
        public LocalizedText( string text, string locale )
        {
            Text = text;
            Locale = locale;
        }
    }
}
