// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// the typed values the engine reads, writes and reports (Value and its kinds, EUInfo, Range).
using System;
using System.Linq;

namespace Fdi.DeviceModelServices.Managed
{
    public enum ValueType
    {
        Boolean,
        Byte,
        Int,
        UInt,
        Long,
        ULong,
        Float,
        Double,
        String,
        Binary,
        DateTime,
        TimeSpan,
        Enum,
        EUInfo,
        Array,
    }

    public abstract class Value
    {
        private readonly ValueType _Type;

        protected Value(ValueType type)
        {
            _Type = type;
        }

        public ValueType GetValueType() => _Type;

        /// <summary>The value as a plain object (for the engine's own conversions).</summary>
        public abstract object GetObject();

        public override string ToString() => Convert.ToString(GetObject(), System.Globalization.CultureInfo.InvariantCulture);
    }

    public abstract class Value<T> : Value
    {
        private readonly T _Value;

        protected Value(ValueType type, T value) : base(type)
        {
            _Value = value;
        }

        public T GetValue() => _Value;

        public override object GetObject() => _Value;
    }

    public sealed class BooleanValue : Value<bool> { public BooleanValue(bool value) : base(ValueType.Boolean, value) { } }
    public sealed class ByteValue : Value<byte> { public ByteValue(byte value) : base(ValueType.Byte, value) { } }
    public sealed class IntValue : Value<int> { public IntValue(int value) : base(ValueType.Int, value) { } }
    public sealed class UIntValue : Value<uint> { public UIntValue(uint value) : base(ValueType.UInt, value) { } }
    public sealed class LongValue : Value<long> { public LongValue(long value) : base(ValueType.Long, value) { } }
    public sealed class ULongValue : Value<ulong> { public ULongValue(ulong value) : base(ValueType.ULong, value) { } }
    public sealed class FloatValue : Value<float> { public FloatValue(float value) : base(ValueType.Float, value) { } }
    public sealed class DoubleValue : Value<double> { public DoubleValue(double value) : base(ValueType.Double, value) { } }
    public sealed class StringValue : Value<string> { public StringValue(string value) : base(ValueType.String, value) { } }
    public sealed class BinaryValue : Value<byte[]> { public BinaryValue(byte[] value) : base(ValueType.Binary, value) { } }
    public sealed class DateTimeValue : Value<DateTime> { public DateTimeValue(DateTime value) : base(ValueType.DateTime, value) { } }
    public sealed class TimeSpanValue : Value<TimeSpan> { public TimeSpanValue(TimeSpan value) : base(ValueType.TimeSpan, value) { } }
    public sealed class EUInfoValue : Value<EUInfo> { public EUInfoValue(EUInfo value) : base(ValueType.EUInfo, value) { } }

    public sealed class ArrayValue : Value<Value[]>
    {
        public ArrayValue(Value[] value) : base(ValueType.Array, value) { }

        public override string ToString() => string.Join(",", GetValue().Select(v => v?.ToString()));
    }

    /// <summary>An enumeration entry: its index and its label.</summary>
    public sealed class EnumValue : Value<long>
    {
        public EnumValue(long index, string label) : base(ValueType.Enum, index)
        {
            Label = label;
        }

        public string Label { get; }
    }

    /// <summary>An engineering unit: the unit code and its display text.</summary>
    public sealed class EUInfo
    {
        public EUInfo(uint unitId, string displayName)
        {
            UnitId = unitId;
            DisplayName = displayName;
        }

        public uint UnitId { get; }

        public string DisplayName { get; }

        public override string ToString() => DisplayName;
    }

    public sealed class Range
    {
        public Range(Value min, Value max)
        {
            Min = min;
            Max = max;
        }

        public Value Min { get; }

        public Value Max { get; }
    }
}
