/*
 * Maps a UID parameter's UI template to a UiTemplateType, then to a DataType, and then to a CLR
 * TypeCode, using the template size where the width matters. GetUiTemplateType classifies the
 * template's Item by its runtime type and enum value, and GetTempalateSize supplies a byte count.
 * GetFdiDataType combines the two, and GetClrDataType narrows integers further by size. Missing
 * templates and unrecognised items fall back to SignedInteger.
 */
using Fdi.DataTypes;
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel;
using Fdi.Ui.Common.Utilities;
using System;

namespace Fdi.Ui.Common.Utilities
{
    /// <summary>
    /// Implements helper functions for resolving basic properties of UID parameters
    /// </summary>
    static class ParameterTypeParser
    {
        /// <summary>
        /// Resolves the UUID template information for a UID parameter.
        /// </summary>
        internal static UiTemplateType GetUiTemplateType(UiTemplateT uITemplateField)
        {

            // A parameter without a template is treated as a signed integer; since
            // GetTempalateSize returns 1 for it, GetFdiDataType yields Int32.
            if (uITemplateField == null)
                return UiTemplateType.SignedInteger;

            // Tested before the plain enumeration list, so an Item that matches both type tests is
            // classed as BitEnumeration.
            if (uITemplateField.Item is BitEnumerationItemListT)
                return UiTemplateType.BitEnumeration;

            if (uITemplateField.Item is EnumerationItemListT)
                return UiTemplateType.Enumeration;

            else if (uITemplateField.Item is DateTimeDataT)
                switch ((DateTimeDataT)uITemplateField.Item)
                {
                    case DateTimeDataT.Date:
                        return UiTemplateType.Date;

                    case DateTimeDataT.DateTime:
                        return UiTemplateType.DateTime;

                    case DateTimeDataT.Duration:
                        return UiTemplateType.Duration;

                    case DateTimeDataT.Time:
                        return UiTemplateType.Time;

                    case DateTimeDataT.TimeValue:
                        return UiTemplateType.TimeValue;

                    // An unlisted date/time kind is treated as DateTime.
                    default:
                        return UiTemplateType.DateTime;
                }

            else if (uITemplateField.Item is NumericTemplateT)
                switch ((uITemplateField.Item as NumericTemplateT).DataType)
                {
                    case NumericDataT.Boolean:
                        return UiTemplateType.Boolean;

                    case NumericDataT.Double:
                        return UiTemplateType.Double;

                    case NumericDataT.FloatingPoint:
                        return UiTemplateType.FloatingPoint;

                    case NumericDataT.SignedInteger:
                        return UiTemplateType.SignedInteger;

                    case NumericDataT.UnsignedInteger:
                        return UiTemplateType.UnSignedInteger;

                    // Unlisted numeric kinds fall back to SignedInteger.
                    default:
                        return UiTemplateType.SignedInteger;
                }

            else if (uITemplateField.Item is StringTemplateT)
                switch ((uITemplateField.Item as StringTemplateT).DataType)
                {
                    case StringDataT.ASCII:
                        return UiTemplateType.Ascii;

                    case StringDataT.BITSTRING:
                        return UiTemplateType.BitString;

                    case StringDataT.EUC:
                        return UiTemplateType.Euc;

                    case StringDataT.OCTET:
                        return UiTemplateType.Octets;

                    case StringDataT.PACKED_ASCII:
                        return UiTemplateType.PackedAscii;

                    case StringDataT.PASSWORD:
                        return UiTemplateType.Password;

                    case StringDataT.VISIBLE:
                        return UiTemplateType.Visible;

                    // Unlisted string kinds fall back to Visible, which GetFdiDataType maps to
                    // String.
                    default:
                        return UiTemplateType.Visible;

                }

            // Reached when Item is none of the recognised template types.
            return UiTemplateType.SignedInteger;
        }

        internal static DataType GetFdiDataType(ParameterT parameter)
        {
            // The size is resolved first because TimeValue, SignedInteger and UnSignedInteger
            // choose a 32-bit or 64-bit type from it: a size of up to 4 bytes gives the 32-bit
            // form.
            int p = ParameterTypeParser.GetTempalateSize(parameter);
            switch (GetUiTemplateType(parameter.UITemplate))
            {
                case UiTemplateType.Boolean:
                    return DataType.Boolean;
                case UiTemplateType.BitEnumeration:                    
                case UiTemplateType.Enumeration:
                    // Both enumeration kinds are carried as UInt64 whatever their template size.
                    return DataType.UInt64;
                case UiTemplateType.Date:
                case UiTemplateType.DateTime:
                case UiTemplateType.Time:
                    return DataType.DateTime;
                case UiTemplateType.Duration:
                    return DataType.TimeValue32;
                case UiTemplateType.TimeValue:
                    // A TimeValue with no size defaults to 4 and becomes TimeValue32; a size of 8
                    // gives DateTime.
                    return p <= 4 ? DataType.TimeValue32 : DataType.DateTime;
                case UiTemplateType.Password:
                case UiTemplateType.Ascii:
                case UiTemplateType.PackedAscii:
                case UiTemplateType.HexDecimal:
                case UiTemplateType.BitString:
                case UiTemplateType.Euc:
                case UiTemplateType.Visible:
                    return DataType.String;
                case UiTemplateType.Octets:
                    return DataType.Bytes;
                case UiTemplateType.FloatingPoint:
                    return DataType.Float;
                case UiTemplateType.SignedInteger:
                    // Example: a size of 2 gives Int32 here, which GetClrDataType then narrows to
                    // Int16; a size of 8 gives Int64.
                    return p <= 4 ? DataType.Int32 : DataType.Int64;
                case UiTemplateType.UnSignedInteger:
                    return p <= 4 ? DataType.UInt32 : DataType.UInt64;
                case UiTemplateType.Double:
                    return DataType.Double;
                default:
                    return DataType.Undefined;
            }
        }


        /// <summary>
        /// Turns the DataType from GetFdiDataType into a TypeCode; templateSize matters only for
        /// Int32 and UInt32, where it selects a narrower CLR integer.
        /// </summary>
        internal static TypeCode GetClrDataType(DataType datatype, int templateSize)
        {
            switch (datatype)
            {
                case DataType.Boolean:
                    return TypeCode.Boolean;
                case DataType.Float:
                    return TypeCode.Single;
                case DataType.Double:
                    return TypeCode.Double;
                case DataType.Int32:
                    // Sizes of 3 and above map to 32 bits and exactly 2 maps to 16 bits; anything
                    // else, including 1, 0 or a negative value, maps to 8 bits.
                    return templateSize >= 3 ? TypeCode.Int32 :
                           templateSize == 2 ? TypeCode.Int16 : TypeCode.SByte;
                case DataType.Int64:
                    return TypeCode.Int64;
                case DataType.UInt32:
                    return templateSize >= 3 ? TypeCode.UInt32 :
                           templateSize == 2 ? TypeCode.UInt16 : TypeCode.Byte;
                case DataType.UInt64:
                    return TypeCode.UInt64;
                case DataType.String:
                    return TypeCode.String;
                case DataType.DateTime:
                    return TypeCode.DateTime;
                // TimeValue32, Bytes and Undefined have no TypeCode here and come back as Empty.
                case DataType.TimeValue32:
                    return TypeCode.Empty;
                default:
                    return TypeCode.Empty;
            }
        }

        /// <summary>
        /// Gets the template size for bit enumeration and enumeration parameters
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        internal static int GetTempalateSize(ParameterT parameter)
        {
            // Without a template the size is 1, matching the SignedInteger fallback in
            // GetUiTemplateType.
            if (parameter.UITemplate == null)
                return 1;

            switch (ParameterTypeParser.GetUiTemplateType(parameter.UITemplate))
            {
                case UiTemplateType.TimeValue:
                    // TimeValue defaults to 4 bytes when no size is given, so GetFdiDataType picks
                    // TimeValue32; Boolean always reports 1 whatever the template says, and every
                    // other type defaults to 1.
                    return parameter.UITemplate.UiTemplateSizeSpecified ? (parameter.UITemplate.UiTemplateSize) : 4;
                case UiTemplateType.Boolean:
                    return 1;
                default:
                    return parameter.UITemplate.UiTemplateSizeSpecified ? (parameter.UITemplate.UiTemplateSize) : 1;
            }
        }
    }
}
