using System;
using System.Runtime.Serialization;

namespace Fdi.Frame
{
    /// <summary>
    /// <p> A Host property.</p>
    /// <para>
    /// This is used for the exchange of consistent host info, data and system info, mainly system and application
    /// version related information. 
    /// Host may provide the information about system and application version.
    /// </para>
    /// </summary>  
    [Serializable]
    [DataContract]
    public class HostProperty : FdiDataType<HostProperty>
    {
        #region  Data Members

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Value { get; set; }

        #endregion
    }
}
