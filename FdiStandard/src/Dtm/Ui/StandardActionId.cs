using System;
using System.Runtime.Serialization;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Identifies a standard action.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum StandardActionId
    {
        /// <summary>
        /// Apply action.
        /// </summary>
        [EnumMember]
        Apply = 0,

        /// <summary>
        /// Close action.
        /// </summary>
        [EnumMember]
        Close = 1,

        /// <summary>
        /// Help action.
        /// </summary>
        [EnumMember]
        Help = 2,

        // Other names of Apply and Close (the UIP action area labels an Ok item Apply).
        Ok = Apply,
        Cancel = Close,
    }
}
