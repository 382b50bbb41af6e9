using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates an unsigned 64-bit integer value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    [System.CLSCompliant(false)]
    public sealed class ULongValue : DataValue<ulong>
    {
        /// <summary>
        /// Chains to the typed constructor with 0 so the discriminator is always ULong.
        /// </summary>
        public ULongValue()
            : this(0)
        {
        }

        [System.CLSCompliant(false)]
        public ULongValue(ulong value)
            : base(value, DataTypes.DataType.ULong)
        {
        }
    }
}
