using System;
using System.Globalization;
using System.Linq;
using Fdi.Ui.DataModel;

namespace Fdi.Ui.Common.Utilities
{
    /// <summary>
    /// Class provides helper methods to validate various FDI data formats(As per IEC 61804_2)
    /// </summary>
    static class DataValidator
    {       
        const Int64  Edd_Unsigned_MinValue               = 0;     
        /// <summary>
        /// Byte widths are shifted left by 3 to get bit counts, so 3 bytes is 24 bits and the
        /// signed minimum is -(1 &lt;&lt; 23) = -8388608.
        /// </summary>
        const Int64  Edd_Signed3byte_Minvalue            = -(Int64)(1L << ((3 << 3) - 1));
        /// <summary>
        /// The signed maximum is one below the magnitude of the minimum, so for 3 bytes it is (1
        /// &lt;&lt; 23) - 1 = 8388607.
        /// </summary>
        const Int64  Edd_Signed3byte_Maxvalue            = (Int64)((1L << ((3 << 3) - 1)) - 1);
        /// <summary>
        /// The unsigned maximum uses every bit, so for 3 bytes it is (1 &lt;&lt; 24) - 1 =
        /// 16777215.
        /// </summary>
        const Int64  Edd_UnSigned3byte_Maxvalue          = (Int64)((1L << (3 << 3)) - 1);
        /// <summary>
        /// For 5 bytes the bit count is 40, so the signed range is -(1 &lt;&lt; 39) to (1 &lt;&lt;
        /// 39) - 1.
        /// </summary>
        const Int64  Edd_Signed5byte_Minvalue            = -(Int64)(1L << ((5 << 3) - 1));
        const Int64  Edd_Signed5byte_Maxvalue            = (Int64)((1L << ((5 << 3) - 1)) - 1);
        /// <summary>
        /// The 7-byte unsigned maximum is (1 &lt;&lt; 56) - 1, which still fits in Int64, so no
        /// width shown here can overflow these constants.
        /// </summary>
        const Int64  Edd_UnSigned5byte_Maxvalue          = (Int64)((1L << (5 << 3)) - 1);
        const Int64  Edd_Signed6byte_MinValue            = -(Int64)(1L << ((6 << 3) - 1));
        const Int64  Edd_Signed6byte_Maxvalue            = (Int64)((1L << ((6 << 3) - 1)) - 1);
        const Int64  Edd_UnSigned6byte_Maxvalue          = (Int64)((1L << (6 << 3)) - 1);
        const Int64  Edd_Signed7byte_Minvalue            = -(Int64)(1L << ((7 << 3) - 1));
        const Int64  Edd_Signed7byte_Maxvalue            = (Int64)((1L << ((7 << 3) - 1)) - 1);
        const Int64  Edd_UnSigned7byte_Maxvalue          = (Int64)((1L << (7 << 3)) - 1);

        /// <summary>
        /// This tolerance is fixed and absolute rather than relative to the operands, so it counts
        /// as "equal" only values that sit very close together.
        /// </summary>
        private const double EPSILON = 0.000000000001;

        /// <summary>
        /// Validates data with PACKED_ASCII format
        /// </summary>
        /// <param name="text">value</param>
        /// <returns>null if the string contains valid PACKED ASCII characters.Else returns first invalid character</returns>
        public static char? ValidatePackedAsciiString(string text)
        {
            foreach (char c in text)
            {
                // Only code points 0x20 through 0x5F pass, so lowercase letters and control
                // characters are rejected. An empty string yields null.
                if (c < 0x20 || c > 0x5f)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Validates data with ASCII and any byte array format
        /// </summary>
        /// <param name="text">value</param>
        /// <returns>null if the string contains valid ASCII characters.Else returns first invalid character</returns>
        public static char? ValidateAsciiString(string text)
        {
            foreach (char c in text)
            {
                // A char is unsigned, so c < 0x00 is never true. Only code points above 0xFF are
                // reported.
                if (c < 0x00 || c > 0xff)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Validates data with BIT_STRING format
        /// </summary>
        /// <param name="text">value</param>
        /// <returns>null if the string contains only 1's and 0's.Else returns first invalid character</returns>
        public static char? ValidateBitString(string text)
        {
            // This returns on the first character that is neither '0' nor '1'. An empty string
            // yields null.
            foreach (char c in text.Where(ch => { return ch != '0' && ch != '1'; }))
            {
                return c;
            }
            return null;
        }

        /// <summary>
        /// Validates data in EUC format. Any input is accepted.
        /// </summary>
        /// <param name="text">value</param>
        /// <returns>always null</returns>
        public static char? ValidateEuc(string text)
        {
            // EUC Character encoding scheme supports 1-3 bytes per character.
            // No need for byte format text.
            // It is user responsibility to provide correct input in EUC format.
            return null;
        }

        /// <summary>
        /// Validates data against rangelist
        /// </summary>
        /// <param name="value">value to be validated</param>
        /// <param name="ranges">RangeList</param>
        /// <returns>true if validation is successful</returns>
        public static bool CheckRanges(object value, RangeListT ranges)
        {
            // A missing value, a missing range list or an empty Range array all count as passing
            // validation.
            if (value == null || ranges == null || ranges.Range == null)
                return true;

            // This stays false when no range could be used. The method then returns true, so a
            // value that could not be compared is never rejected.
            bool isComparable = false;

            if (value is TimeSpan)
            {
                foreach (RangeT range in ranges.Range)
                {
                    // A TimeSpan is not handled by the numeric type switch and goes through the
                    // generic check. A null range entry passes immediately inside RangeCheck.
                    if (RangeCheck((TimeSpan)value, range))
                        return true;

                    isComparable = true;
                }
            }
            else
            {
                // The type code is taken once from the runtime type, so a boxed value must match
                // its case exactly or the unbox cast would throw.
                TypeCode typeCode = Type.GetTypeCode(value.GetType());
                foreach (RangeT range in ranges.Range)
                {
                    // Null entries are skipped here, unlike the TimeSpan branch, where a null
                    // range accepts the value.
                    if (range != null)
                    {
                        switch (typeCode)
                        {
                            case TypeCode.Byte:
                                if (RangeCheck((Byte)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            case TypeCode.SByte:
                                if (RangeCheck((SByte)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            case TypeCode.Int16:
                                if (RangeCheck((Int16)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            case TypeCode.UInt16:
                                if (RangeCheck((UInt16)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            case TypeCode.Int32:
                                if (RangeCheck((Int32)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            
                            case TypeCode.UInt32:
                                if (RangeCheck((UInt32)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            case TypeCode.Int64:
                                if (RangeCheck((Int64)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            case TypeCode.UInt64:
                                if (RangeCheck((UInt64)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            case TypeCode.Double:
                                if (RangeCheck((double)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            case TypeCode.Single:
                                if (RangeCheck((float)value, range))
                                    return true;
                                isComparable = true;
                                break;
                            // This branch needs a DateTime bound, and GetVariantValue only yields
                            // one from Date, DateTime or Time variants.
                            case TypeCode.DateTime:
                                if (RangeCheck((DateTime)value, range))
                                        return true;
                                isComparable = true;
                                break;
                            default:
                                // Types with no case here, such as decimal, string or bool, are
                                // accepted without any range check.
                                return true;
                        }
                    }
                }
            }
            // This is reached only when every usable range rejected the value, or when no range
            // applied at all. The list is a union, so matching any single range is enough.
            return !isComparable;
        }

        /// <summary>
        /// Validates the value against range
        /// </summary>
        /// <typeparam name="T">comparable value type</typeparam>
        /// <param name="value">value to be validated</param>
        /// <param name="range">range</param>
        /// <returns>true if the value is within the range</returns>
        private static bool RangeCheck<T>(T value, RangeT range) where T : struct, IComparable<T>
        {
            // A range whose bounds are both absent or unconvertible returns false, so it rejects
            // the value instead of accepting it.
            if (range == null)
                return true;

            T? minimumValue = null;
            T? maximumValue = null;
            if (range.MinimumValue != null)
            {
                minimumValue = GetVariantValue<T>(range.MinimumValue);
            }
            if (range.MaximumValue != null)
            {
                maximumValue = GetVariantValue<T>(range.MaximumValue);
            }

            if (!minimumValue.HasValue && !maximumValue.HasValue)
                return false;

            // A single missing bound makes the range open on that side. A bound that fails to
            // convert also counts as missing.
            if (!minimumValue.HasValue)
                return value.CompareTo(maximumValue.Value) <= 0;

            if (!maximumValue.HasValue)
                return value.CompareTo(minimumValue.Value) >= 0;

            return (value.CompareTo(maximumValue.Value) <= 0 && value.CompareTo(minimumValue.Value) >= 0);
        }

        /// <summary>
        /// Validates the value against range
        /// </summary>
        /// <param name="floatValue">value to be validated</param>
        /// <param name="range">range</param>
        /// <returns>true if the value is within the range</returns>
        private static bool RangeCheck(float floatValue, RangeT range)
        {
            if (range == null)
                return true;

            float? minimumValue = null;
            float? maximumValue = null;
            if (range.MinimumValue != null)
            {
                minimumValue = GetVariantValue<float>(range.MinimumValue);
            }
            if (range.MaximumValue != null)
            {
                maximumValue = GetVariantValue<float>(range.MaximumValue);
            }

            if (!minimumValue.HasValue && !maximumValue.HasValue)
                return false;

            // Because Compare treats NaN as the smallest value, a NaN value passes a maximum-only
            // range and fails any range that has a minimum.
            if (!minimumValue.HasValue)
                return Compare(floatValue, maximumValue.Value) <= 0;

            if (!maximumValue.HasValue)
                return Compare(floatValue, minimumValue.Value) >= 0;

            return (Compare(floatValue, maximumValue.Value) <= 0 && Compare(floatValue, minimumValue.Value) >= 0);
        }

        /// <summary>
        /// Validates the value against range
        /// </summary>
        /// <param name="doubleValue">value to be validated</param>
        /// <param name="range">range</param>
        /// <returns>true if the value is within the range</returns>
        private static bool RangeCheck(double doubleValue, RangeT range)
        {
            if (range == null)
                return true;

            double? minimumValue = null;
            double? maximumValue = null;
            if (range.MinimumValue != null)
            {
                minimumValue = GetVariantValue<double>(range.MinimumValue);
            }
            if (range.MaximumValue != null)
            {
                maximumValue = GetVariantValue<double>(range.MaximumValue);
            }

            if (!minimumValue.HasValue && !maximumValue.HasValue)
                return false;

            if (!minimumValue.HasValue)
                return Compare(doubleValue, maximumValue.Value) <= 0;

            if (!maximumValue.HasValue)
                return Compare(doubleValue, minimumValue.Value) >= 0;

            return (Compare(doubleValue, maximumValue.Value) <= 0 && Compare(doubleValue, minimumValue.Value) >= 0);
        }

        /// <summary>
        /// Get variant value
        /// </summary>
        /// <typeparam name="T">target value type</typeparam>
        /// <param name="variant">VariantT</param>
        /// <returns>converted value, or null if the variant cannot be converted</returns>
        private static T? GetVariantValue<T>(VariantT variant) where T : struct, IComparable<T>
        {
            try
            {
                if (variant != null && variant.Item != null)
                {
                    switch (variant.ItemElementName)
                    {
                        case FdiVariantType.Boolean:
                        case FdiVariantType.Double:
                        case FdiVariantType.Duration:
                        case FdiVariantType.Float:
                        case FdiVariantType.Integer:
                        case FdiVariantType.UnsignedInteger:
                            {
                                try
                                {
                                    // The item is formatted with the invariant culture, so the
                                    // parser sees '.' as the decimal separator whatever the
                                    // current locale.
                                    string text = Convert.ToString(variant.Item, CultureInfo.InvariantCulture);
                                    if (!string.IsNullOrEmpty(text) && Formatter.TryParseXmlStringToValue(text, variant.ItemElementName, out object value))
                                    {
                                        // This can throw if the parsed value does not fit T, for
                                        // example -1 converted to byte. The catch below turns that
                                        // into null.
                                        return ConvertTo<T>(value);
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                                catch (Exception)
                                {
                                    return null;
                                }
                            }
                        case FdiVariantType.Date:
                        case FdiVariantType.DateTime:
                        case FdiVariantType.Time:
                            {
                                // Date and time bounds are only used when the target type is also
                                // DateTime. Duration bounds go through the numeric path above
                                // instead.
                                if (variant.Item is DateTime dateTimeValue)
                                {
                                    if (typeof(T) == typeof(DateTime))
                                    {
                                        return (T)(object)dateTimeValue;
                                    }
                                }
                            }
                            break;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Method checks whether the value is within range
        /// based on the size
        /// </summary>
        /// <param name="value">Numeric value to validate</param>
        /// <param name="eddSize">Size in bytes</param>
        /// <returns>[true if value is within the range]</returns>
        public static bool IsValidEddValue(Object value, int eddSize)
        {
            // Non-Numerical values are ignored
            if (value == null || !DataValidator.IsNumeric(value))
                return true;

            try
            {
                // Only the widths 3, 5, 6 and 7 are checked. Other sizes are already bounded by
                // their .NET type and return true.
                switch (eddSize)
                {
                    case 3:
                        // This can throw for a ulong above Int64.MaxValue or for a huge double.
                        // The catch then accepts the value rather than rejecting it.
                        Int64 value3bytes = ConvertTo<Int64>(value);

                        // Signedness comes from the .NET type, not from the value. A negative int
                        // is checked against -8388608..8388607, while a uint is checked against
                        // 0..16777215.
                        if (DataValidator.IsSigned(value))
                            return (value3bytes >= Edd_Signed3byte_Minvalue && value3bytes <= Edd_Signed3byte_Maxvalue);
                        return (value3bytes >= Edd_Unsigned_MinValue && value3bytes <= Edd_UnSigned3byte_Maxvalue);

                    case 5:
                        Int64 value5bytes = ConvertTo<Int64>(value);

                        if (DataValidator.IsSigned(value))
                            return (value5bytes >= Edd_Signed5byte_Minvalue && value5bytes <= Edd_Signed5byte_Maxvalue);
                        return (value5bytes >= Edd_Unsigned_MinValue && value5bytes <= Edd_UnSigned5byte_Maxvalue);

                    case 6:
                        Int64 value6bytes = ConvertTo<Int64>(value);

                        if (DataValidator.IsSigned(value))
                            return (value6bytes >= Edd_Signed6byte_MinValue && value6bytes <= Edd_Signed6byte_Maxvalue);
                        return (value6bytes >= Edd_Unsigned_MinValue && value6bytes <= Edd_UnSigned6byte_Maxvalue);

                    case 7:
                        Int64 value7Bytes = ConvertTo<Int64>(value);

                        if (DataValidator.IsSigned(value))
                            return (value7Bytes >= Edd_Signed7byte_Minvalue && value7Bytes <= Edd_Signed7byte_Maxvalue);
                        return (value7Bytes >= Edd_Unsigned_MinValue && value7Bytes <= Edd_UnSigned7byte_Maxvalue);
                }

                return true;

            }
            catch (Exception)
            {
                // Any conversion failure is reported as valid.
                return true;
            }
        }

        /// <summary>
        /// True if the <paramref name="value"/> is numeric
        /// </summary>
        /// <param name="value">value to be checked</param>
        /// <returns>numeric is true otherwise</returns>
        public static bool IsNumeric(Object value)
        {
            return value is byte ||
                     value is sbyte ||
                         value is short ||
                             value is ushort ||
                                 value is int ||
                                     value is uint ||
                                         value is long ||
                                             value is ulong ||
                                                 value is float ||
                                                     value is double ||
                                                         value is decimal;
        }

        /// <summary>
        /// Check whether the type of value is signed or unsigned.
        /// </summary>
        /// <param name="value">[Any numeric type]</param>
        /// <returns>[true if the Data Type is signed]</returns>
        private static bool IsSigned(Object value)
        {
            // Float and double count as signed, so they are range-checked as signed integers after
            // Convert.ToInt64 rounds them.
            return value is sbyte ||
                    value is short ||
                        value is int ||
                            value is Int64 ||
                                value is float ||
                                    value is double;
        }

        /// <summary>
        /// Converts the value to the numeric type or TimeSpan <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T">target numeric type</typeparam>
        /// <param name="value">value to be converted</param>
        private static T ConvertTo<T>(object value) where T : struct, IComparable<T>
        {
            // Convert rounds floating values and throws OverflowException when the result does not
            // fit the target type.
            if (typeof(T) == typeof(byte))
            {
                return (T)(object)Convert.ToByte(value);
            }
            else if (typeof(T) == typeof(sbyte))
            {
                return (T)(object)Convert.ToSByte(value);
            }
            else if (typeof(T) == typeof(short))
            {
                return (T)(object)Convert.ToInt16(value);
            }
            else if (typeof(T) == typeof(ushort))
            {
                return (T)(object)Convert.ToUInt16(value);
            }
            else if (typeof(T) == typeof(int))
            {
                return (T)(object)Convert.ToInt32(value);
            }
            else if (typeof(T) == typeof(uint))
            {
                return (T)(object)Convert.ToUInt32(value);
            }
            else if (typeof(T) == typeof(long))
            {
                return (T)(object)Convert.ToInt64(value);
            }
            else if (typeof(T) == typeof(ulong))
            {
                return (T)(object)Convert.ToUInt64(value);
            }
            else if (typeof(T) == typeof(float))
            {
                return (T)(object)Convert.ToSingle(value);
            }
            else if (typeof(T) == typeof(double))
            {
                return (T)(object)Convert.ToDouble(value);
            }
            else if (typeof(T) == typeof(TimeSpan))
            {
                // A Duration bound is parsed to a TimeSpan, which is taken as it is.
                return (T)(object)(TimeSpan)value;
            }
            // Only the ten numeric types and TimeSpan above are supported. DateTime as T reaches
            // this throw, and the callers catch it and treat it as a missing bound.
            throw new InvalidCastException(string.Format("Invalid cast From: {0} To: {1}", typeof(T), value.GetType()));
        }

        /// <summary>
        /// NaN sorts below every number and equals another NaN. Values within EPSILON compare as
        /// equal.
        /// </summary>
        public static int Compare(float f1, float f2)
        {
            // Determining NaN is more expensive than comparison, 
            // so we just do a quick check if one of the numbers is NaN, 
            // and go through the rest only in the special case
            if (float.IsNaN(f1) || float.IsNaN(f2))
            {
                bool n1 = float.IsNaN(f1);
                bool n2 = float.IsNaN(f2);
                // A NaN value sorts below any number, so it can satisfy an upper bound but never a
                // lower bound.
                if (n1 && !n2) return -1;
                if (!n1 && n2) return 1;
                if (n1 && n2) return 0;
            }

            // Now the main floating point comparison
            float diff = Math.Abs(f1 - f2);
            // For floats the difference here is computed in single precision, so only values that
            // are equal or practically equal pass as 0.
            if (diff < EPSILON)
                return 0;

            return (f1 < f2) ? -1 : 1;
        }

        public static int Compare(double d1, double d2)
        {
            // Determining NaN is more expensive than comparison, 
            // so we just do a quick check if one of the numbers is NaN, 
            // and go through the rest only in the special case
            if (double.IsNaN(d1) || double.IsNaN(d2))
            {
                bool n1 = double.IsNaN(d1);
                bool n2 = double.IsNaN(d2);
                if (n1 && !n2) return -1;
                if (!n1 && n2) return 1;
                if (n1 && n2) return 0;
            }

            // Now the main floating point comparison
            double diff = Math.Abs(d1 - d2);
            // Because the tolerance is absolute, small bounds are affected: 1e-13 compares equal
            // to 0.
            if (diff < EPSILON)
                return 0;

            return (d1 < d2) ? -1 : 1;
        }
    }
}
