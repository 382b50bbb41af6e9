/*
 * Turns a loosely typed value into a typed DataValue for a requested FDI DataType.
 * CreateFdiDataValue dispatches on the type to one private creator per type, and each creator
 * assigns dataValue only after the value has been built. The boolean, numeric and DateTime
 * creators go through System.Convert and turn any exception into a false return. The TimeSpan,
 * byte array and string creators accept only a value that already has that exact runtime type. No
 * state is shared between calls, so callers only need to check the return value before reading
 * dataValue.
 */
using System;
using System.Xml.Schema;
using Fdi.Ui.DataModel;
using Fdi.DataTypes;

namespace Fdi.Ui.Common.Utilities
{    
    /// <summary>
    /// Class provides helper methods to convert various 
    /// FDI data formats(As per IEC 61804_2)
    /// </summary>
    static class FdiDataValueConverter
    {        
        /// <summary>
        /// Creates corresponding fdi data value
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="fdiDataType">FDI data type of DataValue</param>
        /// <param name="dataValue">Generates DataValue to be ouput</param>
        /// <returns>returns true if the dataValue Creation is successfull</returns>
        internal static bool CreateFdiDataValue(object value, DataType fdiDataType, out DataValue dataValue)
        {
            // Clearing the out parameter first means it is still null whenever a creator fails or
            // the default branch is taken, because creators assign it only on success.
            dataValue = null;
            // Any DataType not listed here reaches the default branch, which returns false and
            // leaves dataValue null.
            switch (fdiDataType)
            {
                case DataType.Boolean:
                    return CreateBooleanValue(value, ref dataValue);                                       
                case DataType.Byte:                    
                    return CreateByteValue(value, ref dataValue);                    
                case DataType.SByte:                    
                    return CreateSByteValue(value, ref dataValue);                    
                case DataType.Short:                    
                    return CreateShortValue(value, ref dataValue);                    
                case DataType.UShort:                    
                    return CreateUShortValue(value, ref dataValue);                    
                case DataType.Int:                    
                    return CreateIntValue(value, ref dataValue);                    
                case DataType.UInt:                                            
                    return CreateUIntValue(value, ref dataValue);                    
                case DataType.Long:
                    return CreateLongValue(value, ref dataValue);                    
                case DataType.ULong:
                    return CreateULongValue(value, ref dataValue);                    
                case DataType.Float:
                    return CreateFloatValue(value, ref dataValue);                    
                case DataType.Double:
                    return CreateDoubleValue(value, ref dataValue);                    
                case DataType.DateTime:
                    return CreateDateTimeValue(value, ref dataValue);                    
                case DataType.TimeSpan:
                    return CreateTimeSpanValue(value, ref dataValue);
                case DataType.ByteArray:                
                    return CreateBinaryValue(value, ref dataValue);
                case DataType.String:
                    return CreateStringValue(value, ref dataValue);
                default:
                    return false;
            }            
        }

        #region DataValue Creation
        private static bool CreateBooleanValue(object value, ref DataValue dataValue)
        {
            try
            {
                // Convert.ToBoolean treats any nonzero number as true and accepts the strings
                // "True" and "False" in any case. Other strings throw FormatException, which
                // becomes false. A null value converts to false and still returns true.
                bool booleanValue = Convert.ToBoolean(value);
                dataValue = new BooleanValue(booleanValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateByteValue(object value, ref DataValue dataValue)
        {
            try
            {
                // Numbers outside 0..255 throw OverflowException and give false, so 300 or -1
                // fail. A fractional double is rounded to the nearest value with ties to even, so
                // 2.5 becomes 2. Strings are parsed with the current culture, and null becomes 0.
                byte byteValue = Convert.ToByte(value);
                dataValue = new ByteValue(byteValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateSByteValue(object value, ref DataValue dataValue)
        {
            try
            {
                // The same rules apply within -128..127. For example, 200 overflows and the method
                // returns false.
                sbyte sByteValue = Convert.ToSByte(value);
                dataValue = new SByteValue(sByteValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateShortValue(object value, ref DataValue dataValue)
        {
            try
            {                
                // The accepted range is -32768..32767. A larger number such as 40000 fails with
                // OverflowException.
                short shortValue = Convert.ToInt16(value);
                dataValue = new ShortValue(shortValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateUShortValue(object value, ref DataValue dataValue)
        {
            try
            {                
                // Any negative input overflows, so -1 returns false. The accepted range is
                // 0..65535.
                UInt16 ushortValue = Convert.ToUInt16(value);
                dataValue = new UShortValue(ushortValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateIntValue(object value, ref DataValue dataValue)
        {
            try
            {                
                // A long such as 3000000000 is beyond Int32 range and returns false. A double such
                // as 3.5 rounds to 4 under ties-to-even.
                int intValue = Convert.ToInt32(value);
                dataValue = new IntValue(intValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateUIntValue(object value, ref DataValue dataValue)
        {
            try
            {                
                // Negative input overflows here just as it does for the other unsigned creators.
                UInt32 uintValue = Convert.ToUInt32(value);
                dataValue = new UIntValue(uintValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateLongValue(object value, ref DataValue dataValue)
        {
            try
            {                
                Int64 longValue = Convert.ToInt64(value);
                dataValue = new LongValue(longValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateULongValue(object value, ref DataValue dataValue)
        {
            try
            {                
                // A negative long such as -5 throws OverflowException. It is not reinterpreted as
                // a large unsigned value.
                UInt64 ulongValue = Convert.ToUInt64(value);
                dataValue = new ULongValue(ulongValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateFloatValue(object value, ref DataValue dataValue)
        {
            try
            {                
                // A double outside float range narrows to infinity rather than throwing, so this
                // path can succeed with an infinite FloatValue.
                float floatValue = Convert.ToSingle(value);
                dataValue = new FloatValue(floatValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateDoubleValue(object value, ref DataValue dataValue)
        {
            try
            {                
                Double doubleValue = Convert.ToDouble(value);
                dataValue = new DoubleValue(doubleValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateDateTimeValue(object value, ref DataValue dataValue)
        {
            try
            {
                // Strings are parsed using the current culture. Numeric inputs throw
                // InvalidCastException and return false, while null becomes DateTime.MinValue.
                DateTime dateTimeValue = Convert.ToDateTime(value);
                dataValue = new DateTimeValue(dateTimeValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateTimeSpanValue(object value, ref DataValue dataValue)
        {
            // The as-cast succeeds only for a boxed TimeSpan. A string such as "00:01:00" is
            // rejected here instead of being parsed.
            TimeSpan? timeSpanValue = value as TimeSpan?;
            if (!timeSpanValue.HasValue)
                return false;

            dataValue = new TimeSpanValue(timeSpanValue.Value);
            return true;
        }

        private static bool CreateBinaryValue(object value, ref DataValue dataValue)
        {
            // Only an actual byte array is accepted, and it is passed to BinaryValue as is.
            // Strings and other sequences return false.
            byte[] buffer = value as byte[];
            if (buffer == null)
                return false;
                
            dataValue = new BinaryValue(buffer);
            return true;
        }

        private static bool CreateStringValue(object value, ref DataValue dataValue)
        {
            // A non-string value, including a number, returns false because no ToString conversion
            // is attempted. An empty string is accepted.
            string str = value as string;
            if (str == null)
                return false;
            
            dataValue = new StringValue(str);
            return true;
        }
        #endregion
    }
}
