using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Fdi.Ui.Common.Utilities
{
    /// <summary>
    /// Represents a utility class that is for strings., there are no other classes that better conceptualize
    /// a format helper.
    /// </summary>
    public static class Formatter
    {
        /// <summary>
        /// Regular expression used to find a scanf format specifier()//icod].
        /// </summary>
        private static readonly Regex ScanfRegex = new Regex(@"([\%])?(\d*)(\.\d*)?([l])?([dioxXufeEgG])");

        /// <summary>
        /// Regular expression used to find a printf format specifier()//icod].
        /// </summary>
        private static readonly Regex PrintfRegex = new Regex(@"([%])?([\#\-0\+ ]*)(\d*)(\.\d*)?([l])?([dioxXusfeEgG])");

        /// <summary>
        /// Regular expression used to find at most two characters for an octet format specifier.
        /// </summary>
        private static readonly Regex OctetFormatRegex = new Regex(@"([#])?([sxXodiuU])");

        /// <summary>
        /// Represents the Latin1 encoding.
        /// </summary>
        private static readonly Encoding Latin1Encoding = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>
        ///Returns the default native edit format based on type.
        /// </summary>
        /// <param name="type">A <see cref="TypeCode"/> object that specifies the type for which to return the default format.</param>
        /// <returns>A string representing the default format for specified type.</returns>
        public static string GetDefaultEditFormat(TypeCode type)
        {
            // Floating types are edited with %f, which Scanf parses without exponents, while
            // GetDefaultDisplayFormat shows them with %g.
            switch (type)
            {
                // Signed Integer Formats
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return "%d";
                // Unsigned Integer Formats
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return "%u";
                // Floating Point Formats
                case TypeCode.Single:
                case TypeCode.Double:
                    return "%f";
                // Default
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        ///Returns the default native display format based on type.
        /// </summary>
        /// <param name="type">A <see cref="TypeCode"/> object that specifies the type for which to return the default format.</param>
        /// <returns>A string representing the default format for specified type./// </returns>
        public static string GetDefaultDisplayFormat(TypeCode type)
        {
            // Floating types display with %g, which takes the default precision as significant
            // digits: 8 for Double and 5 for Single.
            switch (type)
            {
                // Signed Integer Formats
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return "%d";
                // Unsigned Integer Formats
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return "%u";
                // Floating Point Formats
                case TypeCode.Single:
                case TypeCode.Double:
                    return "%g";
                // Default
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Scans the specified text installed on a format specifier and parses would be result in the given type.
        /// </summary>
        /// <param name="format">A string representing a set of format specifiers.</param>
        /// <param name="type">The target type to which parses the output.</param>
        /// <param name="text">The <see cref="System.String"/> object to parse.</param>
        /// <param name="cultureInfo">Information about a specific culture used to parse the value.</param>
        /// <returns>The resulting value of the given object type.</returns>
        public static object Scanf(string format, TypeCode type, string text, CultureInfo cultureInfo)
        {
            // Trim the input.
            text = text.Trim();

            // int.MinValue marks a width or precision that the format did not give. flagPrecision
            // records a '.' even when no digits follow it.
            bool flagPrecision = false;
            int fieldWidth = int.MinValue;
            int fieldPrecision = int.MinValue;
            char formatSpecifier = '\0';

            // Scan the format specifiers //idoxufegc
            var match = ScanfRegex.Match(format);
            if (!match.Success)
            {
                // Try a default native edit format based on the supplied type
                format = GetDefaultEditFormat(type);
                match = ScanfRegex.Match(format);
                if (!match.Success)
                {
                    // Types without a default edit format, such as String or Decimal, end here
                    // with null.
                    return null;
                }
            }

            // ScanfRegex groups: 1 is '%', 2 the width, 3 the '.' with precision digits, 4 'l',
            // and 5 the conversion letter. Only the first match in the format is used.
            if (match.Groups[2].Value.Length > 0)
            {
                // String to int can safely fail with an exception here
                fieldWidth = Convert.ToInt32(match.Groups[2].Value, CultureInfo.InvariantCulture);
            }

            // set if using precision greater than that provided
            if (match.Groups[3].Value.Length > 0)
            {
                flagPrecision = true;
                if (match.Groups[3].Value.Length > 1)
                {
                    // String to int can safely fail with an exception here
                    fieldPrecision = Convert.ToInt32(match.Groups[3].Value.Substring(1), CultureInfo.InvariantCulture);
                }
            }

            if (match.Groups[5].Value.Length > 0)
            {
                formatSpecifier = match.Groups[5].Value[0];
            }

            // Without a width, the type's default applies, for example 11 characters for Int32
            // under 'd' and 18 for Double under 'f'. Types with no default get int.MinValue, which
            // lets any length pass ValidateInput.
            if (fieldWidth == int.MinValue)
            {
                fieldWidth = Formatter.GetDefaultWidth(formatSpecifier, type);
            }

            if (fieldPrecision == int.MinValue && !flagPrecision)
            {
                // The default precision applies only when the format had no '.' at all. Examples
                // are 8 places for Double and 5 for Single under 'f', and 0 for integer types
                // under d, i, u, x or o.
                fieldPrecision = Formatter.GetDefaultPrecision(formatSpecifier, type);
            }

            // Validate text input based on its length, number of decimal separators and number
            // of precision places
            text = ValidateInput(text, formatSpecifier, fieldWidth, flagPrecision, fieldPrecision, cultureInfo);

            // OverflowException and FormatException reach the caller, so they stay distinct from a
            // null result. Any other exception, such as the ArgumentException raised for a '-' in
            // octal input, yields null. Text must not be null, because it is trimmed before this
            // block.
            try
            {
                switch (formatSpecifier)
                {
                    // Signed and Unsigned Integers
                    case 'd':
                    case 'i':
                    case 'u':
                        return ParseNumber(type, formatSpecifier, text, cultureInfo);
                    // Unsigned Interger---Hexa
                    case 'X':
                    case 'x':

                        // HexNumber rejects a "0x" prefix, so C-style input such as "0x1F" is
                        // reduced to "1F" first. Only one prefix is removed.
                        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                        {
                            text = text.Substring(2);
                        }

                        return ParseHexadecimal(type, text);
                    // Unsigned Interger---Octal
                    case 'o':
                        return ParseOctal(type, text);
                    // Floating Point
                    case 'E':
                    case 'G':
                    case 'e':
                    case 'f':
                    case 'g':
                        // An entry ending in an exponent mark is completed with "0", so "1.5e"
                        // reads as 1.5e0 instead of throwing. An entry ending in the decimal
                        // separator is completed the same way, so "2." becomes "2.0".
                        if (text.EndsWith("e", StringComparison.OrdinalIgnoreCase))
                        {
                            text += "0";
                        }

                        if (text.EndsWith(cultureInfo.NumberFormat.NumberDecimalSeparator, StringComparison.CurrentCultureIgnoreCase))
                        {
                            text += "0";
                        }

                        return ParseFloatingPoint(type, formatSpecifier, text, cultureInfo);
                    default:
                        return null;
                }
            }
            catch (OverflowException)
            {
                throw;
            }
            catch (FormatException)
            {
                throw;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Validates the input.
        /// </summary>
        /// <param name="text">The string to be validated.</param>
        /// <param name="formatSpecifier">The format specifier.</param>
        /// <param name="fieldLength">The length of the field.</param>
        /// <param name="flagPrecision">if set to <c>true</c> [flag precision].</param>
        /// <param name="fieldPrecision">The precision of the field.</param>
        /// <param name="cultureInfo">The culture-specific formatting information.</param>
        /// <returns>Returns the validated string if the input string is valid. An exception is thrown otherwise.</returns>
        /// <exception cref="System.FormatException">'text' to parse contains more than one exponent character.</exception>
        /// <exception cref="System.FormatException">'text' to parse exceeds max allowed length..</exception>
        /// <exception cref="System.FormatException">'text' to parse contains more than one decimal separator.</exception>
        /// <exception cref="System.FormatException">'text' to parse exceeds max precision length allowed.</exception>
        private static string ValidateInput(string text, char formatSpecifier, int fieldLength, bool flagPrecision, int fieldPrecision, CultureInfo cultureInfo)
        {
            string result = text;
            string exponent = string.Empty;

            // If text is in scientific format then strip off exponent from text
            if (Formatter.IsScientificFormat(formatSpecifier))
            {
                // Lower-casing makes the split case-insensitive, and more than one 'e' or 'E' is
                // rejected. Only e, E, g and G split the exponent off.
                string[] exponentParts = text.ToLowerInvariant().Split(new[] { "e" }, StringSplitOptions.None);

                if (exponentParts.Length > 2)
                {
                    // Only one exponent character allowed. Throw an exception.
                    throw new FormatException("'text' to parse contains more than one exponent character");
                }

                // The mantissa is cut from the original text using the length of the lower-cased
                // part. Invariant lower-casing maps character by character, so the lengths are
                // equal and the entered 'E' is kept. Example: "1.25E3" gives a mantissa of "1.25"
                // and an exponent of "E3".
                result = text.Substring(0, exponentParts[0].Length);

                // If the text included an exponent then strip it off so it doesn't affect any further processing
                if (exponentParts.Length > 1)
                {
                    exponent = text.Substring(result.Length);
                }
            }

            // Max allowed length
            if (fieldLength < result.Length)
            {
                // The width counts the sign, digits and separator of the mantissa, but not the
                // exponent. With the Int32 default width of 11, "-2147483648" passes, while a
                // 12-character entry is rejected.
                throw new FormatException("'text' to parse exceeds max allowed length.");
            }

            // Validating the format and accuracy for floating/double
            string[] decimalParts = result.Split(new[] { cultureInfo.NumberFormat.NumberDecimalSeparator }, StringSplitOptions.None);
            // This check and the precision check below run for every specifier, not only the
            // floating ones.
            if (decimalParts.Length > 2)
            {
                // Not a valid format, throw an exception
                throw new FormatException("'text' to parse contains more than one decimal separator.");
            }

            if (decimalParts.Length > 1)
            {
                // Precision is enforced when the format had no '.' at all, in which case the
                // default precision applies. It is also enforced when digits followed the '.'.
                string decimalPlaces = string.Empty;

                // If no precison is provided then the default precision is used which is why we check fieldPrecision != int.MinValue
                if (flagPrecision == false || fieldPrecision != int.MinValue)
                {
                    // Under "%d" with an integer target the default precision is 0, so "3.5" is
                    // rejected here. Under "%6.2f", "1.234" is rejected because 3 places exceed 2.
                    if (decimalParts[1].Length > fieldPrecision)
                    {
                        // Exceeding max precision.
                        throw new FormatException("'text' to parse exceeds max precision length allowed.");
                    }
                    
                    decimalPlaces = decimalParts[1];
                }

                // The text is rebuilt with the culture's separator. When no places are kept, the
                // text ends in the separator, and Scanf later completes it with "0".
                result = decimalParts[0] + cultureInfo.NumberFormat.NumberDecimalSeparator + decimalPlaces;
            }

            return (result + exponent).TrimEnd();
        }

        /// <summary>
        /// Determines whether the format specifier provided is a scientific format.
        /// </summary>
        /// <param name="formatSpecifier">The format specifier to check.</param>
        /// <returns>
        ///   <c>true</c> if the specified format specifier is scientific; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsScientificFormat(char formatSpecifier)
        {
            // 'f' is excluded, so an exponent entered under "%f" stays in the mantissa and counts
            // toward the width and separator checks.
            return formatSpecifier == 'e' || formatSpecifier == 'E' || formatSpecifier == 'g' || formatSpecifier == 'G';
        }

        /// <summary>
        /// Parses the specified string into the a signed integer or unsigned integer based on the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="formatSpecifier">The format specifier.</param>
        /// <param name="text">The string to parse.</param>
        /// <param name="cultureInfo">The culture-specific formatting information.</param>
        /// <returns>
        /// The string was successfully parsed.
        /// </returns>
        private static object ParseNumber(TypeCode type, char formatSpecifier, string text, CultureInfo cultureInfo)
        {
            // 'i' format specifier supports hex and octal formats
            if (formatSpecifier == 'i')
            {
                // 'i' follows the C prefixes. "0x1F" is read as hex 31, and any other leading 0
                // means octal, so "017" gives 15 and "0" gives 0.
                if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Substring(2);
                    return ParseHexadecimal(type, text);
                }
                else if (text.StartsWith("0", StringComparison.OrdinalIgnoreCase))
                {
                    return ParseOctal(type, text);
                }
            }

            // Long type and unsigned long has the largest capacity.
            // Implicit casting can fail ex: 256 implicitly cast to a byte will fail
            // because byte can only hold the range of values between 0 to 255.
            // For non-integer types the text is parsed as a Int64 type and then
            // converted to the desired type.
            switch (type)
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    // Integer targets are parsed directly, so a value outside the type's range,
                    // such as "256" for Byte, raises OverflowException, which Scanf passes on.
                    // NumberStyles.Integer allows surrounding white space and a leading sign, but
                    // no separator and no exponent.
                    return Parse(text, type, NumberStyles.Integer, cultureInfo);
                default:
                    // Floating targets under an integer specifier go through Int64 and ConvertTo,
                    // so "12" under "%d" yields 12.0. Fractional entries have already been
                    // rejected by that specifier's default precision of 0.
                    object tmpValue = Parse(text, TypeCode.Int64, NumberStyles.Integer, cultureInfo);
                    return ConvertTo(type, tmpValue);
            }
        }

        /// <summary>
        /// Parses the specified string into a float or double.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="formatSpecifier">The format specifier.</param>
        /// <param name="text">The string to parse.</param>
        /// <param name="culture">The culture-specific formatting information.</param>
        /// <returns>The string was successfully parsed.</returns>
        private static object ParseFloatingPoint(TypeCode type, char formatSpecifier, string text, CultureInfo culture)
        {
            // Integer targets under a floating specifier are parsed as Double and then converted
            // by ConvertTo, which rounds halves to even. For Int32, "2.5" gives 2 and "3.5" gives
            // 4.
            TypeCode parseToType = (type == TypeCode.Single || type == TypeCode.Double) ? type : TypeCode.Double;

            NumberStyles numberStyles;
            switch (formatSpecifier)
            {
                case 'f':
                    // This is NumberStyles.Float without AllowExponent, so "%f" rejects "1e5" with
                    // a FormatException. Neither style accepts group separators, so "1,000" fails
                    // in a culture whose decimal separator is '.'.
                    numberStyles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
                    break;
                case 'E':
                case 'G':
                case 'e':
                case 'g':
                    numberStyles = NumberStyles.Float;
                    break;
                default:
                    return null;
            }

            object tmpValue = Parse(text, parseToType, numberStyles, culture);
            return ConvertTo(type, tmpValue);
        }

        /// <summary>
        /// Parses the specified string into hexadecimal number.
        /// So signed and unsigned ints and longs can be parsed here.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="text">The string to parse.</param>
        /// <returns>The string was successfully parsed.</returns>
        private static object ParseHexadecimal(TypeCode type, string text)
        {
            switch (type)
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    // HexNumber accepts no sign and no "0x" prefix, and the digits fill the
                    // target's bit pattern. So "FF" read as SByte gives -1, and "FFFF" read as
                    // Int16 gives -1. The invariant culture is used because hex digits do not vary
                    // by culture.
                    return Parse(text, type, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                default:
                    // Long also has the largest capacity for unsigned numbers.
                    object tmpValue = Parse(text, TypeCode.UInt64, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    return ConvertTo(type, tmpValue);
            }
        }

        /// <summary>
        /// Parses the specified string into octal number.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="text">The string to parse.</param>
        /// <returns>The string was successfully parsed.</returns>
        private static object ParseOctal(TypeCode type, string text)
        {
            // Convert.ToSByte and similar handle signed.
            switch (type)
            {
                case TypeCode.SByte:
                    // Base-8 conversion reads the digits as the type's bit pattern. "377" gives -1
                    // for SByte and 255 for Byte, while "400" overflows both. A leading '-' is
                    // rejected with an ArgumentException, which Scanf turns into null.
                    return Convert.ToSByte(text, 8);
                case TypeCode.Int16:
                    return Convert.ToInt16(text, 8);
                case TypeCode.Int32:
                    return Convert.ToInt32(text, 8);
                case TypeCode.Int64:
                    return Convert.ToInt64(text, 8);
                case TypeCode.Byte:
                    return Convert.ToByte(text, 8);
                case TypeCode.UInt16:
                    return Convert.ToUInt16(text, 8);
                case TypeCode.UInt32:
                    return Convert.ToUInt32(text, 8);
                case TypeCode.UInt64:
                    return Convert.ToUInt64(text, 8);
                case TypeCode.Single:
                    return ConvertTo(TypeCode.Single, Convert.ToInt64(text, 8));
                case TypeCode.Double:
                    return ConvertTo(TypeCode.Double, Convert.ToInt64(text, 8));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Takes a string representation of a number with a specified format, converts it to an equivalent object type.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <param name="typeCode">The representative type to use for the return value.</param>
        /// <param name="numberStyles">The number style.</param>
        /// <param name="culture">Information about a specific culture used in the text to number conversion.</param>
        /// <returns>The string converted to a value of the provided type.</returns>
        private static object Parse(string text, TypeCode typeCode, NumberStyles numberStyles, CultureInfo culture)
        {
            // Empty text returns null rather than throwing. When the result then passes through
            // ConvertTo, Convert maps null to zero. So a blank entry for an Int32 target under
            // "%d" gives null, but a blank "%f" entry for a Double target gives 0.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            switch (typeCode)
            {
                case TypeCode.SByte:
                    return sbyte.Parse(text, numberStyles, culture);
                case TypeCode.Byte:
                    return byte.Parse(text, numberStyles, culture);
                case TypeCode.Int16:
                    return short.Parse(text, numberStyles, culture);
                case TypeCode.UInt16:
                    return ushort.Parse(text, numberStyles, culture);
                case TypeCode.Int32:
                    return int.Parse(text, numberStyles, culture);
                case TypeCode.UInt32:
                    return uint.Parse(text, numberStyles, culture);
                case TypeCode.Int64:
                    return long.Parse(text, numberStyles, culture);
                case TypeCode.UInt64:
                    return ulong.Parse(text, numberStyles, culture);
                case TypeCode.Single:
                    return float.Parse(text, numberStyles, culture);
                case TypeCode.Double:
                    return double.Parse(text, numberStyles, culture);
                default:                    
                    return null;
            }
        }

        /// <summary>
        /// Converts the provided number to the specified type.
        /// </summary>
        /// <param name="type">The type to convert to.</param>
        /// <param name="value">The IConvertable value to convert.</param>
        /// <returns>The requested type based upon the IConvertable value.</returns>
        private static object ConvertTo(TypeCode type, object value)
        {
            // Convert rounds fractional values with halves to even. It throws OverflowException
            // outside the target range, for example 300.0 to Byte, and Scanf passes that exception
            // on. Type codes without a case give null.
            switch (type)
            {
                case TypeCode.SByte:
                    return Convert.ToSByte(value);
                case TypeCode.Int16:
                    return Convert.ToInt16(value);
                case TypeCode.Int32:
                    return Convert.ToInt32(value);
                case TypeCode.Int64:
                    return Convert.ToInt64(value);
                case TypeCode.Byte:
                    return Convert.ToByte(value);
                case TypeCode.UInt16:
                    return Convert.ToUInt16(value);
                case TypeCode.UInt32:
                    return Convert.ToUInt32(value);
                case TypeCode.UInt64:
                    return Convert.ToUInt64(value);
                case TypeCode.Single:
                    return Convert.ToSingle(value);
                case TypeCode.Double:
                    return Convert.ToDouble(value);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Converts the value of the provided object to its equivalent string representation using the specified format and culture-specific format information.
        /// </summary>
        /// <param name="format">A string representing a set of format specifiers.</param>
        /// <param name="input">The value to format and convert to a <see cref="System.String"/>.</param>
        /// <param name="cultureInfo">Information about a specific culture used to format the value.</param>
        /// <returns>
        /// A string representation of the provided objects value staisfying the rules of the provided formatter.
        /// </returns>
        public static string Printf(string format, object input, CultureInfo cultureInfo)
        {
            // input must not be null. Its runtime type picks the default format, width and
            // precision, and this stays so after the 'l' conversion below.
            var type = Type.GetTypeCode(input.GetType());

            // Scan the format specifiers //idoxufegc
            var match = PrintfRegex.Match(format);
            // Types without a default display format end with an empty string.
            if (!match.Success)
            {
                // Try a default native display format based on the supplied type
                format = GetDefaultDisplayFormat(type);
                match = PrintfRegex.Match(format);
                if (!match.Success)
                {
                    // No specifier letter was found in either the format or the type default.
                    return string.Empty;
                }
            }

            char padding = ' ';
            bool flagPrecision = false;
            bool flagPoundSpecifier = false;
            bool flagLeft2Right = false;
            bool flagPositiveSign = false;
            bool flagPositiveSpace = false;
            bool flag123 = false;
            // PrintfRegex groups: 1 is '%', 2 the flags, 3 the width, 4 the '.' with precision
            // digits, 5 'l', and 6 the conversion letter. Only the first match is used.
            if (match.Groups[2].Value.Length > 0)
            {
                string flags = match.Groups[2].Value;
                flagPoundSpecifier = flags.IndexOf('#') >= 0;
                flagLeft2Right = flags.IndexOf('-') >= 0;
                flagPositiveSign = flags.IndexOf('+') >= 0;
                flagPositiveSpace = flags.IndexOf(' ') >= 0;
                flag123 = flags.IndexOf('\'') >= 0;
                padding = flags.IndexOf('0') >= 0 ? '0' : ' ';
                // If both the ' ' and '+' flags appear, the ' ' flag should be ignored
                if (flagPositiveSign && flagPositiveSpace)
                {
                    flagPositiveSpace = false;
                }
            }

            int fieldLength = int.MinValue;
            if (match.Groups[3].Value.Length > 0)
            {
                fieldLength = Convert.ToInt32(match.Groups[3].Value, CultureInfo.InvariantCulture);
            }

            // As in C, '-' overrides '0', so left-justified output is filled with trailing spaces
            // instead of zeros.
            if (flagLeft2Right)
            {
                padding = ' ';
            }

            int fieldPrecision = int.MinValue;
            if (match.Groups[4].Value.Length > 0)
            {
                flagPrecision = true;
                if (match.Groups[4].Value.Length > 1)
                {
                    fieldPrecision = Convert.ToInt32(match.Groups[4].Value.Substring(1).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
            }

            char lengthSpecifier = '\0';
            if (match.Groups[5].Value.Length > 0)
            {
                lengthSpecifier = match.Groups[5].Value[0];
            }

            char formatSpecifier = '\0';
            if (match.Groups[6].Value.Length > 0)
            {
                formatSpecifier = match.Groups[6].Value[0];
            }

            if (fieldLength == int.MinValue)
            {
                fieldLength = Formatter.GetDefaultWidth(formatSpecifier, type);
            }

            if (fieldPrecision == int.MinValue)
            {
                // If flagPrecision is set but no precision digits were given then fieldPrecision is 0,
                // otherwise the default precision for the type is used.
                fieldPrecision = flagPrecision ? 0 : Formatter.GetDefaultPrecision(formatSpecifier, type);
            }

            // Adjust the input data type to the target type as specified by the lengthSpecifier() character.
            // 'l' the following integer conversion corresponds to a (signed or unsigned) long int.
            // 'h' The following integer conversion corresponds to a (signed or unsigned) short int or a signed char or unsigned char to promote the operand
            // to short n case of output, it is ignored.
            if (lengthSpecifier != '\0')
            {
                // Need to create long entries of these types before were then down casting
                // to restrict the two byte length.
                if (input is short || input is int || input is float || input is double || input is sbyte)
                {
                    // With 'l', signed and floating inputs widen to Int64, and floating values are
                    // rounded half to even, so 2.5 becomes 2. The type code taken above is not
                    // updated, so "%lf" on 2.7 prints "3.00000000" with Double's default precision
                    // of 8.
                    input = lengthSpecifier == 'l' ? ToInt64(input) : ToInt16(input);
                }
                else if (input is ushort || input is ulong || input is byte)
                {
                    // Unsigned inputs widen to UInt64 by way of their decimal text.
                    input = lengthSpecifier == 'l' ? ToUInt64(input) : ToUInt16(input);
                }
            }

            string result;
            switch (formatSpecifier)
            {
                // Signed Integer Format
                case 'd':
                case 'i':
                    // 'd' and 'i' round floating input half to even before formatting, so 2.5
                    // prints "2" and 3.5 prints "4".
                    result = FormatNumber(flag123 ? "n" : "d", fieldLength, int.MinValue, flagLeft2Right, flagPositiveSign, flagPositiveSpace, padding, Formatter.ToInteger(input, true), cultureInfo);
                    break;

                // Unsigned Integer (Octal)
                case 'o':
                    // Octal shows the 64-bit pattern of the value; FormatOct gives the negative
                    // case.
                    result = FormatOct(flagPoundSpecifier, fieldLength, flagLeft2Right, padding, Formatter.ToInteger(input, true), cultureInfo);

                    break;

                // Unsigned Hexadecimal (lowercase)
                case 'x':
                    // Hex formats the bit pattern of the value's own type, so -1 as Int32 prints
                    // "ffffffff".
                    result = FormatHex("x", flagPoundSpecifier, fieldLength, fieldPrecision, flagLeft2Right, padding, Formatter.ToInteger(input, true), cultureInfo);
                    break;

                // Unsigned Hexadecimal (uppercase)
                case 'X':
                    result = FormatHex("X", flagPoundSpecifier, fieldLength, fieldPrecision, flagLeft2Right, padding, Formatter.ToInteger(input, true), cultureInfo);
                    break;

                // Unsigned Integer (Decimal)
                case 'u':
                    // 'u' reinterprets signed input by its bit pattern, so -1 as Int32 prints
                    // "4294967295". The '+' and ' ' flags are not applied. Floating input is
                    // truncated toward zero here, unlike under 'd'.
                    result = FormatNumber(flag123 ? "n" : "d", fieldLength, int.MinValue, flagLeft2Right, false, false, padding, Formatter.ToUnsignedInteger(input), cultureInfo);
                    break;
                    
                // Floating Point
                case 'f':
                    result = FormatNumber(flag123 ? "n" : "f", fieldLength, fieldPrecision, flagLeft2Right, flagPositiveSign, flagPositiveSpace, padding, input, cultureInfo);
                    break;
                case 'e':
                    // The "e" format writes at least three exponent digits, so "%e" on 1000.0
                    // gives "1.00000000e+003" with Double's default precision of 8.
                    result = FormatNumber("e", fieldLength, fieldPrecision, flagLeft2Right, flagPositiveSign, flagPositiveSpace, padding, input, cultureInfo);
                    break;
                case 'E':
                    result = FormatNumber("E", fieldLength, fieldPrecision, flagLeft2Right, flagPositiveSign, flagPositiveSpace, padding, input, cultureInfo);
                    break;
                case 'g':
                    // By default "%g" on Double uses "G8", so 3.14159265358979 prints "3.1415927".
                    result = FormatNumber("g", fieldLength, fieldPrecision, flagLeft2Right, flagPositiveSign, flagPositiveSpace, padding, input, cultureInfo);
                    break;
                case 'G':
                    result = FormatNumber("G", fieldLength, fieldPrecision, flagLeft2Right, flagPositiveSign, flagPositiveSpace, padding, input, cultureInfo);
                    break;
                // String
                case 's':
                    // A width cuts the text instead of padding it, and precision is not used.
                    result = input.ToString();
                    if (fieldLength > 0 && result.Length > fieldLength)
                    {
                        result = result.Substring(0, fieldLength);
                    }

                    break;
                // Unknown format
                default:
                    result = string.Empty;
                    break;
            }

            // Leading spaces are removed, so right-justified space padding and the space of the '
            // ' flag never reach the caller. Zero padding and the trailing spaces of '-' do reach
            // it.
            return result.TrimStart();
        }

        /// <summary>
        /// Formats the value as an octal number.
        /// </summary>
        /// <remarks>
        /// %[flags][width[.precision]]type
        /// </remarks>
        /// <param name="alternate">True for alternate format; otherwise, false.</param>
        /// <param name="fieldLength">The width specified.</param>
        /// <param name="left2Right">True for left justification; otherwise, false.</param>
        /// <param name="padding">Set to '0' for zero padding; otherwise, set to blank to right justify the value.</param>
        /// <param name="value">The value to format.</param>
        /// <param name="currentCulture">The culture-specific formatting information.</param>
        /// <returns>The string value formatted as an octal number.</returns>
        private static string FormatOct(bool alternate, int fieldLength, bool left2Right, char padding, object value, CultureInfo currentCulture)
        {
            if (!IsNumeric(value))
            {
                return string.Empty;
            }

            string output = "{0" + ((fieldLength != int.MinValue) ? "," + (left2Right ? "-" : string.Empty) + fieldLength.ToString(CultureInfo.InvariantCulture) : string.Empty) + "}";
            // Convert.ToString(long, 8) writes the 64-bit pattern, so -1 prints
            // "1777777777777777777777" whatever the input type.
            string tmp = Convert.ToString(Formatter.ToInt64(value), 8);
            if (left2Right || padding == ' ')
            {
                // As in C, '#' prefixes "0" only to non-zero values, so 0 stays "0". On this path
                // the prefix is added before alignment and counts toward the width.
                if (alternate && tmp != "0")
                {
                    tmp = "0" + tmp;
                }

                tmp = string.Format(currentCulture, output, tmp);
            }
            else
            {
                if (fieldLength != int.MinValue)
                {
                    // Zero padding reserves one place for the '#' prefix. "%#06o" on 8 pads "10"
                    // to "00010" and then gives "000010", six characters.
                    tmp = tmp.PadLeft(fieldLength - ((alternate && tmp != "0") ? 1 : 0), padding);
                }

                if (alternate && tmp != "0")
                {
                    tmp = "0" + tmp;
                }
            }

            return tmp;
        }

        /// <summary>
        /// Formats the value as a hexadecimal number.
        /// </summary>
        /// <param name="nativeFormat">Specifying upper or lower case.</param>
        /// <param name="alternate">True for alternate format; otherwise, false.</param>
        /// <param name="fieldLength">The width specified.</param>
        /// <param name="fieldPrecision">The precision specified.</param>
        /// <param name="left2Right">True for left justification; otherwise, false.</param>
        /// <param name="padding">Set to '0' for zero padding; otherwise, set to blank to right justify the value.</param>
        /// <param name="value">The value to format.</param>
        /// <param name="currentCulture">The culture-specific formatting information.</param>
        /// <returns>The string value formatted as a hexadecimal number.</returns>
        private static string FormatHex(string nativeFormat, bool alternate, int fieldLength, int fieldPrecision, bool left2Right, char padding, object value, CultureInfo currentCulture)
        {
            if (!IsNumeric(value))
            {
                return string.Empty;
            }

            //If the precision is explicitly specified and is less than the field length, set the field length to the precision   
            if (fieldPrecision > 0 && fieldLength > fieldPrecision)
            {
                // An explicit precision smaller than the width replaces the width, so "%8.4x" on
                // 255 is aligned to 4 and prints "00ff".
                fieldLength = fieldPrecision;
            }

            string result = string.Empty;
            string output = "{0" + ((fieldLength != int.MinValue) ? "," + (left2Right ? "-" : string.Empty) + fieldLength.ToString(CultureInfo.InvariantCulture) : string.Empty) + "}";
            // The precision becomes the minimum digit count, as in "x4". The default precision of
            // 0 gives the shortest form.
            string nativehex = "{0:" + nativeFormat + ((fieldPrecision != int.MinValue) ? fieldPrecision.ToString(CultureInfo.InvariantCulture) : string.Empty) + "}";
            if (IsNumeric(value))
            {
                result = string.Format(currentCulture, nativehex, value);
                if (left2Right || padding == ' ')
                {
                    // The '#' prefix is added before alignment, so it counts toward the width.
                    if (alternate)
                    {
                        result = (nativeFormat == "x" ? "0x" : "0X") + result;
                    }

                    result = string.Format(currentCulture, output, result);
                }
                else
                {
                    if (fieldLength != int.MinValue)
                    {
                        // With '#', the two prefix characters count toward the width. A width
                        // below 2 skips padding, because PadLeft throws on a negative width.
                        // "%#06x" on 255 pads "ff" to "00ff" and then gives "0x00ff".
                        if (fieldLength - (alternate ? 2 : 0) >= 0)
                        {
                            result = result.PadLeft(fieldLength - (alternate ? 2 : 0), padding);
                        }
                    }

                    if (alternate)
                    {
                        result = (nativeFormat == "x" ? "0x" : "0X") + result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Formats the value as a number.
        /// </summary>
        /// <param name="nativeFormat">Specifying upper or lower case.</param>
        /// <param name="fieldLength">The width specified.</param>
        /// <param name="fieldPrecision">The precision specified.</param>
        /// <param name="left2Right">True for left justification; otherwise, false.</param>
        /// <param name="positiveSign">True for positive sign; otherwise, false.</param>
        /// <param name="positiveSpace">True for positive space; otherwise, false.</param>
        /// <param name="padding">Set to '0' for zero padding; otherwise, set to blank to right justify the value.</param>
        /// <param name="value">The value to format.</param>
        /// <param name="currentCulture">The culture-specific formatting information.</param>
        /// <returns>The string value formatted as a number.</returns>
        private static string FormatNumber(string nativeFormat, int fieldLength, int fieldPrecision, bool left2Right, bool positiveSign, bool positiveSpace, char padding, object value, CultureInfo currentCulture)
        {
            if (!IsNumeric(value))
            {
                return string.Empty;
            }

            // Set the output with the supplied padding information
            string output = "{0" + ((fieldLength != int.MinValue) ? "," + (left2Right ? "-" : string.Empty) + fieldLength.ToString(CultureInfo.InvariantCulture) : string.Empty) + "}";

            // Here the single, double and all integer types can be formatted           
            string nativenumber = "{0:" + nativeFormat + ((fieldPrecision != int.MinValue) ? fieldPrecision.ToString(CultureInfo.InvariantCulture) : "0") + "}";
            // Without a precision the format gets "0", so "d" becomes "d0" and "f" becomes "f0".
            string result = string.Format(currentCulture, nativenumber, value);
            if (left2Right || padding == ' ')
            {
                // The sign or space is added before alignment, so it counts toward the width.
                if (IsPositive(value, true))
                {
                    result = ((positiveSign) ? "+" : (positiveSpace) ? " " : string.Empty) + result;
                }

                result = string.Format(currentCulture, output, result);
            }
            else
            {
                // The zero-padding path strips '-' and adds it back after padding, so the zeros go
                // between the sign and the digits. "%06d" on -42 gives "-00042". On 42 the
                // reserved place takes the pad character, giving "000042", or "+00042" with '+'.
                if (result.StartsWith("-", StringComparison.OrdinalIgnoreCase))
                {
                    result = result.Substring(1);
                }

                if (fieldLength != int.MinValue)
                {
                    // One place is kept for the sign character added below.
                    result = result.PadLeft(fieldLength - 1, padding);
                }

                if (IsPositive(value, true))
                {
                    result = ((positiveSign) ? "+" : (positiveSpace) ? " " : (fieldLength != int.MinValue) ? padding.ToString(CultureInfo.InvariantCulture) : string.Empty) + result;
                }
                else
                {
                    result = "-" + result;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns whether the object value is a number.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True if the object is an integer, float, double or decimal type; otherwise, false.</returns>
        private static bool IsNumeric(object value)
        {
            return value is byte || value is sbyte || value is short || value is ushort || 
                value is int || value is uint || 
                value is long || value is ulong || value is float || value is double || value is decimal;
        }

        /// <summary>
        /// Returns whether the object value is of a positive number.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="zeroIsPositive">True if zero is positive; otherwise, false.</param>
        /// <returns>True if the object is of positive value; otherwise, false.</returns>
        private static bool IsPositive(object value, bool zeroIsPositive)
        {
            // The callers here pass zeroIsPositive as true, so "%+d" on 0 gives "+0", as in C.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                    return !zeroIsPositive ? (sbyte)value > 0 : (sbyte)value >= 0;
                case TypeCode.Int16:
                    return !zeroIsPositive ? (short)value > 0 : (short)value >= 0;
                case TypeCode.Int32:
                    return !zeroIsPositive ? (int)value > 0 : (int)value >= 0;
                case TypeCode.Int64:
                    return !zeroIsPositive ? (long)value > 0 : (long)value >= 0;
                case TypeCode.Single:
                    return !zeroIsPositive ? (float)value > 0.0 : (float)value >= 0.0;
                case TypeCode.Double:
                    return !zeroIsPositive ? (double)value > 0.0 : (double)value >= 0.0;
                case TypeCode.Decimal:
                    return !zeroIsPositive ? (decimal)value > 0 : (decimal)value >= 0;
                case TypeCode.Byte:
                    return zeroIsPositive || (byte)value > 0;
                case TypeCode.UInt16:
                    return zeroIsPositive || (ushort)value > 0;
                case TypeCode.UInt32:
                    return zeroIsPositive || (uint)value > 0;
                case TypeCode.UInt64:
                    return zeroIsPositive || (ulong)value > 0;
                case TypeCode.Char:
                    return zeroIsPositive || (char)value > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Casts the value to an integer type.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="round">if set to <c>true</c> [round].</param>
        /// <returns>The casted integer.</returns>
        private static object ToInteger(object value, bool round)
        {
            if (value == null)
            {
                return null;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                    return value;
                case TypeCode.Int16:
                    return value;
                case TypeCode.Int32:
                    return value;
                case TypeCode.Int64:
                    return value;
                case TypeCode.Byte:
                    return value;
                case TypeCode.UInt16:
                    return value;
                case TypeCode.UInt32:
                    return value;
                case TypeCode.UInt64:
                    return value;
                case TypeCode.Single:
                    // Single becomes Int32 and Double becomes Int64, both rounded half to even.
                    // Decimal stays Decimal.
                    return round ? (int)Math.Round((float)value) : (int)(float)value;
                case TypeCode.Double:
                    return round ? (long)Math.Round((double)value) : (long)(double)value;
                case TypeCode.Decimal:
                    return round ? Math.Round((decimal)value) : (decimal)value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Casts the value to an unsigned integer type.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The casted unsigned integer.</returns>
        private static object ToUnsignedInteger(object value)
        {
            if (value == null)
            {
                return null;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                    // These casts keep the bit pattern, so SByte -1 becomes 255 and Int32 -1
                    // becomes 4294967295.
                    return (byte)(sbyte)value;
                case TypeCode.Int16:
                    return (ushort)(short)value;
                case TypeCode.Int32:
                    return (uint)(int)value;
                case TypeCode.Int64:
                    return (ulong)(long)value;
                case TypeCode.Byte:
                    return value;
                case TypeCode.UInt16:
                    return value;
                case TypeCode.UInt32:
                    return value;
                case TypeCode.UInt64:
                    return value;
                case TypeCode.Single:
                    // Floating values are truncated toward zero, so 2.9 becomes 2.
                    return (uint)((float)value);
                case TypeCode.Double:
                    return (ulong)((double)value);
                case TypeCode.Decimal:
                    return (ulong)((decimal)value);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the default width of the supplied type.
        /// </summary>
        /// <param name="formatSpecifier">A character specifying the format.</param>
        /// <param name="type">A <see cref="TypeCode"/> object that specifies the type for which to return the width./// </param>
        /// <returns>The default width of the supplied type.</returns>
        private static int GetDefaultWidth(char formatSpecifier, TypeCode type)
        {
            switch (type)
            {
                case TypeCode.Single:
                    return GetSingleWidth(formatSpecifier);
                case TypeCode.Double:
                    return GetDoubleWidth(formatSpecifier);
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return Formatter.GetIntegerWidth(formatSpecifier, type);
                default:
                    return int.MinValue;
            }
        }

        /// <summary>
        /// Gets the default width for integers.
        /// </summary>
        /// <param name="formatSpecifier">A character specifying the format.</param>
        /// <param name="type">A <see cref="TypeCode"/> object that specifies the type for which to return the width./// </param>
        /// <returns>The default width for integers.</returns>
        private static int GetIntegerWidth(char formatSpecifier, TypeCode type)
        {
            // Floating specifiers on an integer type get 12 characters.
            Regex fFormatSpecifier = new Regex("[fFeEgG]");
            if (fFormatSpecifier.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success)
            {
                return 12;
            }

            Regex dFormatSpecifier = new Regex("[diu]");
            if (dFormatSpecifier.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success)
            {
                // Widths 4, 6, 11 and 20 fit the signed minimum of each size together with its
                // '-'. For example "-2147483648" is 11 characters, so a full-range decimal entry
                // is never rejected for its length.
                switch (type)
                {
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                        return 4;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        return 6;
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                        return 11;
                    default:
                        return 20;
                }
            }

            // Other specifiers, hex and octal included, get the digit count of the type's bits.
            // That is 2, 4, 8 or 16 hex digits, and 3, 6, 11 or 22 octal digits, which is 8, 16,
            // 32 or 64 divided by 3 and rounded up.
            switch (type)
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                    return formatSpecifier != 'o' && formatSpecifier != 'O' ? 2 : 3;
                case TypeCode.Int16:
                case TypeCode.UInt16:
                    return formatSpecifier != 'o' && formatSpecifier != 'O' ? 4 : 6;
                case TypeCode.Int32:
                case TypeCode.UInt32:
                    return formatSpecifier != 'o' && formatSpecifier != 'O' ? 8 : 11;
                default:
                    return formatSpecifier != 'o' && formatSpecifier != 'O' ? 16 : 22;
            }
        }

        /// <summary>
        /// Gets the default width for singles.
        /// </summary>
        /// <param name="formatSpecifier">A character specifying the format.</param>
        /// <returns>The default width for singles.</returns>
        private static int GetSingleWidth(char formatSpecifier)
        {
            Regex fFormatSpecifier = new Regex("[fFeEgG]");
            if (fFormatSpecifier.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success)
            {
                return 12;
            }

            Regex dFormatSpecifier = new Regex("[dioOu]");
            if (dFormatSpecifier.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success)
            {
                return 11;
            }

            return 8;
        }

        /// <summary>
        /// Gets the default width for doubles.
        /// </summary>
        /// <param name="formatSpecifier">A character specifying the format.</param>
        /// <returns>The default width for doubles.</returns>
        private static int GetDoubleWidth(char formatSpecifier)
        {
            Regex fFormatSpecifier = new Regex("[fFeEgG]");
            if (fFormatSpecifier.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success)
            {
                return 18;
            }

            Regex dFormatSpecifier = new Regex("[dioOu]");
            if (dFormatSpecifier.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success)
            {
                return 15;
            }

            return 16;
        }

        /// <summary>
        /// Gets the default precision based on type given.
        /// </summary>
        /// <param name="formatSpecifier">A character specifying the format.</param>
        /// <param name="type">A <see cref="TypeCode"/> object that specifies the type for which to return the precision./// </param>
        /// <returns>A integer value with the default precision.</returns>
        private static int GetDefaultPrecision(char formatSpecifier, TypeCode type)
        {
            // Only floating specifiers get a precision above 0. Every other specifier gets 0, so
            // Scanf rejects any fractional digits under it.
            switch (type)
            {
                case TypeCode.Single:
                    Regex singleRegex = new Regex("[fFeEgG]");
                    return singleRegex.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success ? 5 : 0;
                case TypeCode.Double:
                    Regex doubleRegex = new Regex("[fFeEgG]");
                    return doubleRegex.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success ? 8 : 0;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    Regex fFormatSpecifier = new Regex("[fFeEgG]");
                    return fFormatSpecifier.Match(formatSpecifier.ToString(CultureInfo.InvariantCulture)).Success ? 6 : 0;
                default:
                    return int.MinValue;
            }
        }

        /// <summary>
        /// Parses the value represented as a string using the specified EncodingScheme.
        /// </summary>
        /// <param name="text">The text to parse.</param>
        /// <param name="format">A string representing a set of format specifiers.</param>
        /// <param name="fallbackFormat">A fallback set of format specifiers.</param>
        /// <returns>Returns a byte array.</returns>
        public static byte[] ParseOctetString(string text, string format, string fallbackFormat)
        {
            char? prefix;
            // The '#' prefix only matters for formatting, and parsing ignores it. Case matters:
            // 'U' means UTF-8 text and 'u' means unsigned decimal.
            char countedOctetsFormat = ParseOctetFormatSpecifier(format, fallbackFormat, out prefix);

            switch (countedOctetsFormat)
            {
                case 's':
                    // Bit values in each octet are to be interpreted as Latin-1 characters
                    return DecodeString(text, Latin1Encoding);
                case 'U':
                    // Octets are to be interpreted as UTF-8 characters.
                    return DecodeString(text, Encoding.UTF8);
                // Convert.ToByte with base 16 also accepts a "0x" prefix on each octet, so output
                // written with '#' parses back.
                case 'X':
                case 'x':
                    // Octets are to be displayed and entered as pairs of hexadecimal values.
                    // Input octets may be either upper or lower case.
                    return HexStringToBytes(text);
                // Leading zeros written by '#' do not change an octal value, so "010" parses to 8.
                case 'o':
                    // Octets are to be displayed and entered as pairs of octal characters.
                    return OctalStringToBytes(text);
                case 'd':
                case 'i':
                    // Octets are to be displayed and entered as pairs of signed decimal characters.
                    return SignedByteStringToBytes(text);
                case 'u':
                    // Octets are to be displayed and entered as pairs of unsigned decimal characters.
                    return ByteStringToBytes(text);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Formats the specified value using the specified format string.
        /// </summary>
        /// <param name="octets">The byte array to format.</param>
        /// <param name="format">A string representing a set of format specifiers.</param>
        /// <param name="fallbackFormat">A fallback set of format specifiers.</param>
        /// <returns>Returns a string representing the byte array.</returns>
        public static string FormatOctet(byte[] octets, string format, string fallbackFormat)
        {
            char? prefix;
            char countedOctetsFormat = ParseOctetFormatSpecifier(format, fallbackFormat, out prefix);

            switch (countedOctetsFormat)
            {
                case 's':
                    // Latin-1 maps each of the 256 byte values to one character, so any octet
                    // array formats and parses back unchanged.
                    return Formatter.Latin1Encoding.GetString(octets);
                case 'U':
                    // Invalid UTF-8 sequences decode to replacement characters, so such text
                    // parses back to different bytes.
                    return Encoding.UTF8.GetString(octets);
                case 'X':
                case 'x':
                    // '#' gives each octet a "0x" or "0X" in the same case as the letter, and "x2"
                    // or "X2" keeps two digits. {10, 255} with "#x" prints "0x0a 0xff".
                    string leading = !prefix.HasValue ? string.Empty : "0" + countedOctetsFormat;
                    string formatString = leading + "{0:" + countedOctetsFormat + "2}";
                    // Octets are joined with single spaces, the separator the parsers split on.
                    return string.Join(" ", octets.Select(x => string.Format(formatString, x)));
                case 'o':
                    // Octal octets have no fixed width. '#' adds "0" to every octet, zero
                    // included, so 0 prints "00" and 8 prints "010".
                    leading = !prefix.HasValue ? string.Empty : "0";
                    return string.Join(" ", octets.Select(x => leading + Convert.ToString(x, 8)));
                case 'd':
                case 'i':
                    // Each byte is reinterpreted as signed, so 255 prints "-1".
                    // SignedByteStringToBytes reverses this.
                    return string.Join(" ", octets.Select(x => ((sbyte)x).ToString()));
                case 'u':
                    return string.Join(" ", octets.Select(x => x.ToString()));
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Parses an octet format specifier from the provided string.
        /// </summary>
        /// <remarks>
        /// Searches the provided string to find the character used for the 
        /// prefix and the character used for the format.
        /// </remarks>
        /// <param name="format">A string representing a set of format specifiers.</param>
        /// <param name="fallbackFormat">A fallback set of format specifiers.</param>
        /// <param name="prefix">A string containing a prefix.</param>
        /// <returns>The code portion of the supplied text.</returns>
        private static char ParseOctetFormatSpecifier(string format, string fallbackFormat, out char? prefix)
        {
            var match = OctetFormatRegex.Match(format);
            // The fallback is used only when format has no specifier. If neither string has one,
            // Convert.ToChar receives an empty group and throws FormatException.
            if (!match.Success)
            {
                // Fallback to native format block.s
                match = OctetFormatRegex.Match(fallbackFormat);
            }

            // format is optional, prefix is optional
            char suffix = Convert.ToChar(match.Groups[2].Value);
            prefix = null;
            if (match.Groups[1].Value.Length > 0)
            {
                prefix = Convert.ToChar(match.Groups[1].Value);
            }

            return suffix;
        }

        /// <summary>
        /// Decodes the specified string using the specified Encoding object.
        /// </summary>
        /// <param name="text">The text to decode.</param>
        /// <param name="encoding">The Encoding to use for the decode.</param>
        /// <returns>A byte array containing the decoded values.</returns>
        private static byte[] DecodeString(string text, Encoding encoding)
        {
            try
            {
                byte[] returnArray = encoding.GetBytes(text);
                // Round-trip check: characters the encoding cannot represent are replaced while
                // encoding, so decoding the bytes no longer equals the input and null is returned.
                // For example "€" cannot round-trip through Latin-1, while any Latin-1 text yields
                // exactly one byte per character.
                if (encoding.GetString(returnArray) == text)
                {
                    return returnArray;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts the specified string of unsigned byte octets separated by spaces in a array of bytes.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>A byte array containing the decoded values.</returns>
        private static byte[] ByteStringToBytes(string text)
        {
            // Split the string into an string octet array (space deliminter).
            string[] byteStringArray = text.Trim().Split(' ');

            // Splitting on a single space means two spaces in a row give an empty element, which
            // Convert.ToByte rejects, so the whole result is null. Blank text also gives null
            // rather than an empty array, and a value over 255 gives null too.
            try
            {
                return byteStringArray.Select(x => Convert.ToByte(x)).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts the specified string of signed byte octets separated by spaces in a array of bytes.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>A byte array containing the decoded values.</returns>
        private static byte[] SignedByteStringToBytes(string text)
        {
            // First, split the string into an string octet array (space deliminter)
            string[] signedByteStringArray = text.Trim().Split(' ');

            try
            {
                // "-1" becomes 255. Values outside -128 to 127, empty elements from doubled
                // spaces, and blank text give null.
                return signedByteStringArray.Select(x => unchecked((byte)Convert.ToSByte(x))).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts the specified string of octal bytes separated by spaces in a array of bytes.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>A byte array containing the decoded values.</returns>
        private static byte[] OctalStringToBytes(string text)
        {
            // First, Split the string into an string octet array (space deliminter)
            string[] octalStringArray = text.Trim().Split(' ');

            try
            {
                // "377" gives 255, while "400" overflows and gives null. The same empty-element
                // rule applies as for decimal input.
                return octalStringArray.Select(x => Convert.ToByte(x, 8)).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts the specified string of hexadecimal bytes separated by spaces in an array of bytes.
        /// </summary>
        /// <param name="text">The string to convert.</param>
        /// <returns>A byte array containing the decoded values.</returns>
        private static byte[] HexStringToBytes(string text)
        {
            // First, Split the string into an string octet array (space deliminter)
            string[] hexStringArray = text.Trim().Split(' ');

            try
            {
                // "ff" and "0xFF" both give 255. A value above 255, an empty element or blank text
                // gives null.
                return hexStringArray.Select(x => Convert.ToByte(x, 16)).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region "Cast Methods"

        /// <summary>
        /// Casts an object to a Int16.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The object as an Int16.</returns>
        private static short ToInt16(this object value)
        {
            if (value == null)
            {
                return 0;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                    return (sbyte)value;
                case TypeCode.Int16:
                    return (short)value;
                case TypeCode.Int32:
                    return (short)(int)value;
                case TypeCode.Int64:
                    return (short)(long)value;
                case TypeCode.Byte:
                    return (byte)value;
                case TypeCode.UInt16:
                    return (short)(ushort)value;
                case TypeCode.UInt32:
                    return (short)(uint)value;
                case TypeCode.UInt64:
                    return (short)(ulong)value;
                case TypeCode.Single:
                    return (short)Math.Round((float)value);
                case TypeCode.Double:
                    return (short)Math.Round((double)value);
                case TypeCode.Decimal:
                    return (short)Math.Round((decimal)value);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Casts an object to a UInt16.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The object as a UInt16.</returns>
        private static ushort ToUInt16(this object value)
        {
            if (value == null)
            {
                return 0;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    // The value goes through its decimal text, so anything outside 0 to 65535,
                    // negatives included, gives 0 instead of wrapping.
                    if (ushort.TryParse(value.ToString(), out ushort result))
                        return result;
                    return 0;
                case TypeCode.Single:
                    if (ushort.TryParse(Math.Round((float)value).ToString(CultureInfo.InvariantCulture), out result))
                        return result;
                    return 0;
                case TypeCode.Double:
                    if (ushort.TryParse(Math.Round((double)value).ToString(CultureInfo.InvariantCulture), out result))
                        return result;
                    return 0;
                case TypeCode.Decimal:
                    if (ushort.TryParse(Math.Round((decimal)value).ToString(CultureInfo.InvariantCulture), out result))
                        return result;
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Casts an object to a Int64.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The object as a Int64.</returns>
        private static long ToInt64(this object value)
        {
            if (value == null)
            {
                return 0;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                    return (sbyte)value;
                case TypeCode.Int16:
                    return (short)value;
                case TypeCode.Int32:
                    return (int)value;
                case TypeCode.Int64:
                    return (long)value;
                case TypeCode.Byte:
                    return (byte)value;
                case TypeCode.UInt16:
                    return (ushort)value;
                case TypeCode.UInt32:
                    return (uint)value;
                case TypeCode.UInt64:
                    // UInt64 values above Int64.MaxValue wrap to negative, so 18446744073709551615
                    // becomes -1.
                    return (long)(ulong)value;
                case TypeCode.Single:
                    // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                    return (long)Math.Round((float)value);
                case TypeCode.Double:
                    return (long)Math.Round((double)value);
                case TypeCode.Decimal:
                    return (long)Math.Round((decimal)value);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Casts an object to a UInt64.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The object as a UInt64.</returns>
        private static ulong ToUInt64(this object value)
        {
            if (value == null)
            {
                return 0;
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    // The value goes through its decimal text, so negative values give 0 instead
                    // of wrapping.
                    if (ulong.TryParse(value.ToString(), out ulong result))
                        return result;
                    return 0;
                case TypeCode.Single:
                    if (ulong.TryParse(Math.Round((float)value).ToString(CultureInfo.InvariantCulture), out result))
                        return result;
                    return 0;
                case TypeCode.Double:
                    if (ulong.TryParse(Math.Round((double)value).ToString(CultureInfo.InvariantCulture), out result))
                        return result;
                    return 0;
                case TypeCode.Decimal:
                    if (ulong.TryParse(Math.Round((decimal)value).ToString(CultureInfo.InvariantCulture), out result))
                        return result;
                    return 0;
                default:
                    return 0;
            }
        }
        #endregion

        /// <summary>
        /// Tries to parse the string uniform representation to a value based on type.
        /// </summary>
        /// <param name="value">The string uniform representation to parse.</param>
        /// <param name="type">The type of the value.</param>
        /// <param name="result">The parsed value.</param>
        /// <returns>
        ///   <c>true</c> if the value could be succesfully parsed from the string; otherwise, <c>false</c>.
        /// </returns>
        public static bool TryParseXmlStringToValue(string value, DataModel.FdiVariantType type, out object result)
        {
            result = default(object);

            // Null or empty counts as success with a null result, so callers can receive null even
            // when true is returned.
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            DateTime temp;
            switch (type)
            {
                // All date,datetime and time in Fdi object model are exchanged using UTC convention
                case DataModel.FdiVariantType.Date:
                case DataModel.FdiVariantType.DateTime:
                case DataModel.FdiVariantType.Time:
                    if (ToDateTime(value, out temp))
                    {
                        result = temp;
                        return true;
                    }
                    break;
                case DataModel.FdiVariantType.Double:
                    double d;
                    if (ToDouble(value, out d))
                    {
                        result = d;
                        return true;
                    }
                    break;
                case DataModel.FdiVariantType.Duration:
                    TimeSpan t;
                    if (ToTimeSpan(value, out t))
                    {
                        result = t;
                        return true;
                    }                    
                    break;
                case DataModel.FdiVariantType.Float:
                    float f;
                    if (ToFloat(value, out f))
                    {
                        result = f;
                        return true;
                    }
                    break;
                case DataModel.FdiVariantType.Integer:
                    long l;
                    if (ToLong(value, out l))
                    {
                        result = l;
                        return true;
                    }
                    break;
                case DataModel.FdiVariantType.UnsignedInteger:
                    ulong u;
                    if (ToULong(value, out u))
                    {
                        result = u;
                        return true;
                    }
                    break;
                default:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Parses a string into a double value based on XSD specifications.
        /// </summary>
        /// <param name="s">
        /// The input string that contains a double value to be converted.
        /// </param>
        /// <param name="result">The double value of the input string; otherwise 0.</param>
        /// <returns>
        /// <c>true</c> if the input string could be converted; otherwise, <c>false</c>.
        /// </returns>
        private static bool ToDouble(string s, out double result)
        {
            result = 0;
            try
            {
                // This follows the xs:double syntax without regard to culture. '.' is always the
                // separator, "INF", "-INF" and "NaN" are accepted, and "1,5" fails.
                result = XmlConvert.ToDouble(s);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Parses a string into a long value based on XSD specifications.
        /// </summary>
        /// <param name="s">
        /// The input string that contains a long value to be converted.
        /// </param>
        /// <param name="result">The long value of the input string; otherwise 0.</param>
        /// <returns>
        /// <c>true</c> if the input string could be converted; otherwise, <c>false</c>.
        /// </returns>
        private static bool ToLong(string s, out long result)
        {
            result = 0;
            try
            {
                // The xs:long syntax allows an optional sign and digits only, so "1.0" and "1e3"
                // fail.
                result = XmlConvert.ToInt64(s);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a string into a float value based on XSD specifications.
        /// Support values range from “INF” to “-INF”. The value “NaN” may also be represented.
        /// E.g. “INF”, “-INF”, “-45684348.333”.
        /// </summary>
        /// <param name="s">
        /// The input string that contains a float value to be converted.
        /// </param>
        /// <param name="result">The float value of the input string; otherwise 0.</param>
        /// <returns>
        /// <c>true</c> if the input string could be converted; otherwise, <c>false</c>.
        /// </returns>
        private static bool ToFloat(string s, out float result)
        {
            result = 0;
            try
            {
                result = XmlConvert.ToSingle(s);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a string into a ULONG value based on XSD specifications.
        /// </summary>
        /// <param name="s">
        /// The input string that contains a ULONG value to be converted.
        /// </param>
        /// <param name="result">The ULONG value of the input string; otherwise 0.</param>
        /// <returns>
        /// <c>true</c> if the input string could be converted; otherwise, <c>false</c>.
        /// </returns>
        private static bool ToULong(string s, out ulong result)
        {
            result = 0;
            try
            {
                // A negative value such as "-1" fails.
                result = XmlConvert.ToUInt64(s);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a string into a DateTime value based on XSD specifications.
        /// Supported values format: CCYY-MM-DDThh:mm:ss.sss+/-hh:mm. E.g. “2001-10-26T21:32:52.12679”.
        /// </summary>
        /// <param name="s">
        /// The input string that contains a DateTime value to be converted.
        /// </param>
        /// <param name="result">The DateTime value of the input string; otherwise System.DateTime.MinValue.</param>
        /// <returns>
        /// <c>true</c> if the input string could be converted; otherwise, <c>false</c>.
        /// </returns>
        private static bool ToDateTime(string s, out DateTime result)
        {            
            result = DateTime.MinValue;
            // Utc mode converts any given offset to UTC, so "2001-10-26T21:32:52+02:00" yields
            // 19:32:52 UTC.
            try
            {
                // Any DateTime values are converted to UTC
                result = XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Utc);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a string into a TimeSpan value based on XSD specifications.
        /// Supported values format: [-]P[nY][nM][nD][T[nH][nM][n[.n]S]] E.g. “P1Y2M3DT10H30M12.3S”.
        /// </summary>
        /// <param name="s">
        /// The input string that contains a TimeSpan value to be converted.
        /// </param>
        /// <param name="result">The TimeSpan value of the input string; otherwise System.TimeSpan.MinValue.</param>
        /// <returns>
        /// <c>true</c> if the input string could be converted; otherwise, <c>false</c>.
        /// </returns>
        private static bool ToTimeSpan(string s, out TimeSpan result)
        {
            result = TimeSpan.MinValue;

            try
            {
                // Years count as 365 days and months as 30 days, so "P1Y2M" gives 425 days.
                result = XmlConvert.ToTimeSpan(s);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
