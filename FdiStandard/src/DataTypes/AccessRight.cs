using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Specifies the access rights of a variable.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum AccessRight
    {
        /// <summary>
        /// The variable has neither read nor write permissions.
        /// 0x0000
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// The variable has read permission.
        /// 0x0001
        /// </summary>
        [EnumMember]
        Read = 1,

        /// <summary>
        /// The variable has write permission.
        /// 0x0002
        /// </summary>
        [EnumMember]
        Write = 2, 

        /// <summary>
        /// The variable has read and write permissions.
        /// </summary>
        [EnumMember]
        ReadWrite = Read | Write,
    }
}
