using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fdi.DeviceAccess;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Base class for classes containing actual data values.
    /// DataValues contain a value and corresponding DataType.
    /// </summary>
    [System.Serializable, System.Runtime.Serialization.DataContract]
    public abstract class DataValue : FdiDataType<DataValue>
    {
        /// <summary>
        /// The constructor is internal, so only this assembly can derive value types and each one
        /// fixes its DataType discriminator here.
        /// </summary>
        internal DataValue(DataType dataType)
        {
            DataType = dataType;
        }

        /// <summary>
        /// Stk: Action Point
        /// 
        /// Discriminator for what DataType is encapsulated in the DataValue derived class
        /// </summary>
        [DataMember(IsRequired = true)]
        public DataType DataType { get; internal set; }

        /// <summary>
        /// Stk: Action Point
        /// 
        /// sets or gets the DataValue's actual value
        /// </summary>
        public object Value
        {
            // Untyped access routes through the abstract pair, so callers can read any derived
            // value without knowing its concrete type.
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Stk: Action Point
        /// 
        /// DataValue derived classes each containe a "Value" property that are specific 
        /// to a specific c# type.  Because the DataValue class must maintain an explicit
        /// control of types for serialization (see Actual Types table in msdn here: http://msdn.microsoft.com/en-us/library/ms731043.aspx)
        /// it is difficult to uniformly access these values.  This method is used to access
        /// the contained Value property without knowing its specific type.
        /// </summary>
        /// <returns></returns>
        protected abstract object GetValue();


        /// <summary>
        /// Stk: Action point
        /// 
        /// Sets the provided value into the a derived class' "value" property who has a 
        /// specific (non object) type.  This is an optimization for setting the value if
        /// the exact type is known and the setter is available to be called directly.
        /// </summary>
        /// <param name="value"></param>
        protected abstract void SetValue(object value);
    }

    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Describes a data value of any type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [System.Serializable, System.Runtime.Serialization.DataContract]
    public class DataValue<T> : DataValue
    {
        /// <summary>
        /// This hides the base object-typed Value; a reference typed as DataValue reaches it only
        /// through GetValue and SetValue.
        /// </summary>
        [DataMember(IsRequired = true)]
        public T Value { get; set; }

        /// <summary>
        /// This needs to be explicitly declared here (as will the setter below) because we
        /// cannot resolve the T type into object because of the dynamic aspects of
        /// WCF serialization (converting strongly typed lists and the like).
        /// </summary>
        /// <returns>value of the Value property</returns>
        protected override object GetValue()
        {
            return this.Value;
        }

        /// <summary>
        /// Cast the value to T since we maintain the Value property with a V type anyway
        /// </summary>
        /// <param name="value">value to assign to the Value property</param>
        protected override void SetValue(object value)
        {
            try
            {
                // A null cast to a value-type T, or a mismatched type, throws
                // InvalidCastException, which is rewrapped with a clearer message; a boxed int
                // will not unbox to long.
                this.Value = (T)value;
            }
            catch (System.InvalidCastException icException)
            {
                throw new System.InvalidCastException("Setting of property Value failed.", icException);
            }
        }

        /// <summary>
        /// The derived class passes the discriminator, which must match T so consumers can pick the
        /// right cast.
        /// </summary>
        protected internal DataValue(T value, DataType dataType)
            : base(dataType)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates a uint value.
    /// </summary>
    [System.Serializable, System.Runtime.Serialization.DataContract]
    [System.CLSCompliant(false)]
    public sealed class UIntValue : DataValue<uint>
    {
        /// <summary>Initializes a new instance of the <see cref="UIntValue"/> class.</summary>
        public UIntValue()
            : this(0)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UIntValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public UIntValue(uint value)
            : base(value, DataTypes.DataType.UInt)
        {
        }
    }

    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Fdi Enumeration entry data class
    /// </summary>
    [System.Serializable, System.Runtime.Serialization.DataContract]
    public sealed class EnumEntry : FdiDataType<EnumEntry>
    {
        /// <summary>
        /// The setter is private, so Index and Label are fixed at construction; Verify fails if
        /// Label is null.
        /// </summary>
        [DataMember(IsRequired = true)]
        public long Index { get; private set; }

        [DataMember(IsRequired = true)]
        public LocalizedText Label { get; private set; }
        
        /// <summary>
        /// Descriptor is optional, so Verify allows it to be null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public LocalizedText Descriptor { get; set; }

        public EnumEntry(long index, LocalizedText label)
        {
            Index = index;
            Label = label;
        }
    }
}
