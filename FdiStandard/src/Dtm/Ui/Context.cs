using System;
using System.Runtime.Serialization;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Specifies the context of a user interface.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum Context
    {
        /// <summary>
        /// Online context.
        /// </summary>
        [EnumMember]
        Online = 0,

        /// <summary>
        /// Offline context.
        /// </summary>
        [EnumMember]
        Offline = 1,
    }
}
