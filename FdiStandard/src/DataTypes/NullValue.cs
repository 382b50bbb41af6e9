using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates an integer that will always have a value of 0.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class NullValue : DataValue<int>
    {
        /// <summary>
        /// Stores 0 tagged with DataType.Null, so the discriminator rather than the value marks
        /// absence; there is no constructor that takes another value.
        /// </summary>
        public NullValue()
            : base(0, DataTypes.DataType.Null)
        {
        }
    }
    
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates a long value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class LongValue : DataValue<long>
    {
        /// <summary>Initializes a new instance of the <see cref="LongValue"/> class.</summary>
        public LongValue()
            : this(0)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="LongValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public LongValue(long value)
            : base(value, DataTypes.DataType.Long)
        {
        }
    }
   
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates a LocalizedText value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class LocalizedTextValue : DataValue<LocalizedText>
    {
        /// <summary>Initializes a new instance of the <see cref="LocalizedTextValue"/> class.</summary>
        public LocalizedTextValue()
            : this(null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="LocalizedTextValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public LocalizedTextValue(LocalizedText value)
            : base(value, DataTypes.DataType.LocalizedText)
        {
        }
    }
}
