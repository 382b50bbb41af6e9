/*
 * Converts values in both directions between the FDI types used by the web UI (held in FdiList)
 * and the uFDI infrastructure types of the UI host (held in uDTMList), through static extension
 * methods. Each list converter walks its input, drops null elements, and rebuilds every remaining
 * element field by field in the other family's type. Specifiers (node, read, write, monitored
 * item) go from FDI to uFDI, and results, notifications and responses come back from uFDI to FDI.
 * The two data value converters switch on the value's DataType tag; the uFDI-to-FDI one recurses
 * into arrays and passes ranges to a helper that tests the range's generic type. The node, browse,
 * read and data value converters return null for null input, while the subscription, write,
 * notification, settings, import/export and action item converters throw ArgumentNullException.
 */
#region USing

using System;

#endregion USing

namespace Fdi.Ui.Web
{
    #region Namespace

    using System.Collections.Immutable;
    using System.Linq;
    using uFDI.Infrastructure.Datatypes;
    using uFDI.Infrastructure.Frame;
    using uFDI.Infrastructure.Frame.AuditTrail;
    using uFDI.Infrastructure.Frame.ImportExport;

    using UFDI = uFDI.Infrastructure.DeviceAccess;

    #endregion Namespace

    /// <summary>
    /// extends the functionality of the types in FdiStandard so that
    /// they can be converted to/from the corresponding types in the UI host.
    /// </summary>
    internal static class Extension
    {
        /// <summary>
        /// Converts an FDI NodeSpecifier to a UFDI NodeSpecifier
        /// </summary>
        /// <param name="nodeSpecifier">The FDI node specifier</param>
        /// <returns>The UFDI node specifier</returns>
        public static UFDI.NodeSpecifier ToUFdiNodeSpecifier(this Fdi.DeviceAccess.NodeSpecifier nodeSpecifier)
        {
            // A null specifier maps to null instead of throwing, so callers can pass an absent
            // Node straight through as an extension call on null.
            if (nodeSpecifier == null)
            {
                return null;
            }

            // Only the node path and the online flag are carried into the new uFDI specifier.
            return new UFDI.NodeSpecifier(nodeSpecifier.NodePath, nodeSpecifier.UseOnline);
        }

        /// <summary>
        /// Converts a collection of UFDI BrowseResults to a Collection of FDI BrowseResults
        /// </summary>
        /// <param name="browseResult">The ufdi browse results</param>
        /// <returns>The fdi browse results</returns>
        public static FdiList<Fdi.DeviceAccess.BrowseResult> ToFdiBrowseResults(this uDTMList<UFDI.BrowseResult> browseResult)
        {
            // A null list gives null, not an empty list, so callers have to check the result.
            if (browseResult == null)
            {
                return null;
            }

            var fdiBrowseResults = new FdiList<Fdi.DeviceAccess.BrowseResult>();
            // Null entries are skipped, so the output can be shorter than the input; e.g. three
            // results with one null give a list of two.
            foreach (var res in browseResult)
            {
                if (res != null)
                {
                    // Each browse result is rebuilt from its node path, name and label alone.
                    fdiBrowseResults.Add(new Fdi.DeviceAccess.BrowseResult(
                        res.NodePath, res.Name, res.Label));
                }
            }

            return fdiBrowseResults;
        }

        /// <summary>
        /// Converts a collection of FDI ReadSpecifiers to a collection of UFDI ReadSpecifiers
        /// </summary>
        /// <param name="readSpecifiers">The fdi read specifiers.</param>
        /// <returns>The ufdi read specifiers</returns>
        public static uDTMList<UFDI.ReadSpecifier> ToUFdiReadSpecifiers(this FdiList<Fdi.DeviceAccess.ReadSpecifier> readSpecifiers)
        {
            // Null input maps to null, matching the other read-path converters above.
            if (readSpecifiers == null)
            {
                return null;
            }

            var uFdiReadSpecifiers = new uDTMList<UFDI.ReadSpecifier>();
            foreach (var input in readSpecifiers)
            {
                if (input != null)
                {
                    // The range stays null when the input has none, and that null is passed on
                    // unchanged.
                    UFDI.ArrayIndexRange range = null;
                    if (input.Range != null)
                    {
                        // Start and end indices are copied as they are; nothing checks that start
                        // is not above end.
                        range = new UFDI.ArrayIndexRange(input.Range.StartIndex, input.Range.EndIndex);
                    }

                    // input.Node may be null: ToUFdiNodeSpecifier is an extension method, so
                    // calling it on null runs its own null check and yields a null node instead of
                    // a NullReferenceException. The attribute is passed unchanged.
                    uFdiReadSpecifiers.Add(new UFDI.ReadSpecifier(input.Node.ToUFdiNodeSpecifier(), input.Attribute, range));
                }
            }

            return uFdiReadSpecifiers;
        }

        /// <summary>
        /// Converts a collection of UFDI ReadResults to a collection of FDI ReadResults
        /// </summary>
        /// <param name="readResults">The ufdi read results.</param>
        /// <returns>The fdi read results</returns>
        public static FdiList<Fdi.DeviceAccess.ReadResult> ToFdiReadResults(this uDTMList<UFDI.ReadResult> readResults)
        {
            // Null input maps to null rather than throwing.
            if (readResults == null)
            {
                return null;
            }

            var fdiReadResultBuilder = new FdiList<Fdi.DeviceAccess.ReadResult>();
            foreach (var result in readResults)
            {
                if (result != null)
                {
                    // Both stay null unless the uFDI result has error info with a non-null
                    // ErrorText; error info whose text is null is dropped entirely, SymbolicId
                    // included.
                    Fdi.DataTypes.LocalizedText resultText = null;
                    Fdi.DeviceAccess.InnerErrorInfo innerErrorInfo = null;
                    if (null != result.InnerErrorInfo && result.InnerErrorInfo.ErrorText != null)
                    {
                        resultText = new Fdi.DataTypes.LocalizedText(result.InnerErrorInfo.ErrorText.Text, result.InnerErrorInfo.ErrorText.Locale);
                        innerErrorInfo = new Fdi.DeviceAccess.InnerErrorInfo(result.InnerErrorInfo.SymbolicId, resultText);
                    }
                    // A null Value converts to null through the extension's own null check, so
                    // read results without a value are still added; change notifications, by
                    // contrast, are skipped when their value is null.
                    var convertedValue = result.Value.ToFdiDataValue();

                    // The status code and both timestamps are copied unchanged next to the
                    // converted value and error info.
                    fdiReadResultBuilder.Add(new Fdi.DeviceAccess.ReadResult(
                        convertedValue, result.StatusCode, result.SourceTimestamp,
                        result.ServerTimestamp, innerErrorInfo));
                }
            }

            return fdiReadResultBuilder;
        }

        /// <summary>
        /// Convert a UFDI datavalue into an FDI datavalue
        /// </summary>
        /// <param name="value">value timestamp pair</param>
        /// <returns>FDI data value</returns>
        internal static Fdi.DataTypes.DataValue ToFdiDataValue(this DataValue value)
        {
            // A null value converts to null; this also lets array elements and range bounds that
            // are null pass through the recursive calls.
            if (value == null)
            {
                return null;
            }

            // Each case unboxes value.Value with a cast, so the boxed payload must be exactly the
            // CLR type the tag names; e.g. a value tagged Long holding a boxed int throws
            // InvalidCastException. Tags without a case fall to the default and throw.
            switch (value.DataType)
            {
                case DataType.Null:
                    return new Fdi.DataTypes.NullValue();
                case DataType.Float:
                    return new Fdi.DataTypes.FloatValue((float)value.Value);
                case DataType.Double:
                    return new Fdi.DataTypes.DoubleValue((double)value.Value);
                case DataType.Byte:
                    return new Fdi.DataTypes.ByteValue((byte)value.Value);
                case DataType.SByte:
                    return new Fdi.DataTypes.SByteValue((sbyte)value.Value);
                case DataType.Int:
                    return new Fdi.DataTypes.IntValue((int)value.Value);
                case DataType.Short:
                    // Short has no short-specific FDI type here: the payload is unboxed as short
                    // and widened into an IntValue, so -5 becomes IntValue(-5).
                    return new Fdi.DataTypes.IntValue((short)value.Value);
                case DataType.Long:
                    return new Fdi.DataTypes.LongValue((long)value.Value);
                case DataType.UShort:
                    return new Fdi.DataTypes.UShortValue((ushort)value.Value);
                case DataType.UInt:
                    return new Fdi.DataTypes.UIntValue((uint)value.Value);
                case DataType.ULong:
                    return new Fdi.DataTypes.ULongValue((ulong)value.Value);
                case DataType.DateTime:
                    return new Fdi.DataTypes.DateTimeValue((DateTime)value.Value);
                case DataType.TimeSpan:
                    return new Fdi.DataTypes.TimeSpanValue((TimeSpan)value.Value);
                case DataType.String:
                    return new Fdi.DataTypes.StringValue((string)value.Value);
                case DataType.Binary:
                    // Binary takes the bytes from the typed BinaryValue wrapper and not from the
                    // untyped Value, so a value tagged Binary that is not a BinaryValue throws
                    // InvalidCastException.
                    return new Fdi.DataTypes.BinaryValue(((BinaryValue)value).Value);

                case DataType.LocalizedText:
                    // The as cast yields null both for a null payload and for a payload of another
                    // type; either way an empty localized text value is returned.
                    var localizedText = value.Value as LocalizedText;
                    if (localizedText == null)
                    {
                        return new Fdi.DataTypes.LocalizedTextValue();
                    }

                    return new Fdi.DataTypes.LocalizedTextValue(new Fdi.DataTypes.LocalizedText(localizedText.Text, localizedText.Locale));

                case DataType.Bool:
                    return new Fdi.DataTypes.BooleanValue((bool)value.Value);

                case DataType.Enum:
                    // Enum casts the value object itself, not its payload, to the uFDI EnumValue;
                    // a missing wrapper or a null entry gives an empty FDI EnumValue, otherwise
                    // the entry's index and label are copied.
                    var enumValue = value as EnumValue;
                    if (enumValue is null || enumValue.Value is null)
                    {
                        return new Fdi.DataTypes.EnumValue();
                    }

                    return new Fdi.DataTypes.EnumValue(
                        new Fdi.DataTypes.EnumEntry(
                            enumValue.Value.Index,
                            new Fdi.DataTypes.LocalizedText(enumValue.Value.Label.Text, enumValue.Value.Label.Locale)));

                case DataType.Array:
                    // Only an ArrayValue<DataValue> is recognised; a value tagged Array that is
                    // some other type, or whose element array is null, gives an empty FDI array.
                    var arrayValue = value as ArrayValue<DataValue>;
                    if (arrayValue == null || arrayValue.Value == null)
                    {
                        return new Fdi.DataTypes.ArrayValue<Fdi.DataTypes.DataValue>();
                    }

                    // Each element is converted recursively, so nested arrays and ranges are
                    // handled at any depth. A null element stays null because the recursive call
                    // returns null for it, e.g. [IntValue 3, null] becomes [IntValue 3, null],
                    // while an element with an unhandled tag throws and aborts the whole array.
                    return new Fdi.DataTypes.ArrayValue<Fdi.DataTypes.DataValue>(arrayValue.Value.Select(i => i.ToFdiDataValue()).ToArray());

                case DataType.AccessRights:
                    return new Fdi.DataTypes.AccessRightsValue((Fdi.DataTypes.AccessRight)value.Value);
                case DataType.Range:
                       // Ranges are dispatched on their generic element type instead of the tag,
                       // because the tag alone does not say which RangeValue<T> to build.
                       return value.GetFdiRangeValueFromDmsRange();
                case DataType.EUInfo:
                    // The payload is read with as, and a missing display name leaves the FDI
                    // display name null; the unit id is copied as it is.
                    var euinfo = value.Value as EUInfo;
                    Fdi.DataTypes.LocalizedText displayNameEuInfo = null;
                    if (euinfo != null && euinfo.DisplayName != null)
                    {
                        displayNameEuInfo = new Fdi.DataTypes.LocalizedText(euinfo.DisplayName.Text, euinfo.DisplayName.Locale);
                    }

                    return new Fdi.DataTypes.EUInfoValue(new Fdi.DataTypes.EUInfo(euinfo.UnitId, displayNameEuInfo));

                default:
                    // Reached for any tag not listed above, which stops the whole conversion,
                    // including an enclosing array or list.
                    throw new InvalidOperationException("Unknown Data Value type.");
            }
        }

        /// <summary>
        ///  Gets a specific  FDI Range from UFDI dataValue
        /// </summary>
        /// <param name="dataValue">The data value</param>
        /// <returns>The specific Range from Value</returns>
        internal static Fdi.DataTypes.DataValue GetFdiRangeValueFromDmsRange(this DataValue dataValue)
        {
            // Branches test the concrete RangeValue<T> type in a fixed order and the first match
            // wins; a range over any element type not listed here, for example short or DateTime,
            // reaches the final else and throws.
            if (dataValue is RangeValue<bool>)
            {
                var rangeValue = dataValue as RangeValue<bool>;
                // A range without a Value becomes an empty FDI range of the same element type.
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<bool>();
                }

                // Each bound goes through ToFdiDataValue and is then narrowed with as, so a null
                // bound, or one whose tag converts to another FDI type, becomes a null bound
                // instead of an error; e.g. a bool range whose MinValue is tagged Int gets a null
                // minimum.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.BooleanValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.BooleanValue;
                return new Fdi.DataTypes.RangeValue<bool>(
                    new Fdi.DataTypes.Range<bool>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<double>)
            {
                var rangeValue = dataValue as RangeValue<double>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<double>();
                }

                // Double bounds must hold boxed doubles, since the Double case of ToFdiDataValue
                // unboxes with an exact cast.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.DoubleValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.DoubleValue;
                return new Fdi.DataTypes. RangeValue<double>(
                    new Fdi.DataTypes.Range<double>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<byte>)
            {
                var rangeValue = dataValue as RangeValue<byte>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<byte>();
                }

                // Byte bounds tagged SByte would convert to SByteValue and so become null after
                // the as cast.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.ByteValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.ByteValue;
                return new Fdi.DataTypes.RangeValue<byte>(
                    new Fdi.DataTypes.Range<byte>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<EnumEntry>)
            {
                var rangeValue = dataValue as RangeValue<EnumEntry>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<Fdi.DataTypes.EnumEntry>();
                }

                // Enum bounds come back as full EnumValue objects, index plus label, built by the
                // Enum case of ToFdiDataValue from the bound wrapper itself.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.EnumValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.EnumValue;
                return new Fdi.DataTypes.RangeValue<Fdi.DataTypes.EnumEntry>(
                    new Fdi.DataTypes.Range<Fdi.DataTypes.EnumEntry>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<EUInfo>)
            {
                var rangeValue = dataValue as RangeValue<EUInfo>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<Fdi.DataTypes.EUInfo>();
                }

                // EUInfo bounds go through the EUInfo case, so each bound's payload is read as an
                // EUInfo and its display name copied when present.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.EUInfoValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.EUInfoValue;
                return new Fdi.DataTypes.RangeValue<Fdi.DataTypes.EUInfo>(
                    new Fdi.DataTypes.Range<Fdi.DataTypes.EUInfo>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<byte[]>)
            {
                var rangeValue = dataValue as RangeValue<byte[]>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<byte[]>();
                }

                // Binary bounds must themselves be BinaryValue instances, because the Binary case
                // casts the bound object directly.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.BinaryValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.BinaryValue;
                return new Fdi.DataTypes.RangeValue<byte[]>(
                    new Fdi.DataTypes.Range<byte[]>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<string>)
            {
                var rangeValue = dataValue as RangeValue<string>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<string>();
                }

                // String bounds are copied as StringValue; a null string payload unboxes to null
                // without error.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.StringValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.StringValue;
                return new Fdi.DataTypes.RangeValue<string>(
                    new Fdi.DataTypes.Range<string>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<float>)
            {
                var rangeValue = dataValue as RangeValue<float>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<float>();
                }

                // Float bounds must hold a boxed float exactly; a boxed double under the Float tag
                // fails the unbox inside ToFdiDataValue.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.FloatValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.FloatValue;
                return new Fdi.DataTypes.RangeValue<float>(
                    new Fdi.DataTypes.Range<float>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<ulong>)
            {
                var rangeValue = dataValue as RangeValue<ulong>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<ulong>();
                }

                // ULong bounds tagged UInt convert to UIntValue and so end up as null bounds here.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.ULongValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.ULongValue;
                return new Fdi.DataTypes.RangeValue<ulong>(
                    new Fdi.DataTypes.Range<ulong>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<long>)
            {
                var rangeValue = dataValue as RangeValue<long>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<long>();
                }

                // Long bounds follow the same exact unbox rule as the scalar Long case.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.LongValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.LongValue;
                return new Fdi.DataTypes.RangeValue<long>(
                    new Fdi.DataTypes.Range<long>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<uint>)
            {
                var rangeValue = dataValue as RangeValue<uint>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<uint>();
                }

                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.UIntValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.UIntValue;
                return new Fdi.DataTypes.RangeValue<uint>(
                    new Fdi.DataTypes.Range<uint>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<int>)
            {
                var rangeValue = dataValue as RangeValue<int>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<int>();
                }

                // Int bounds tagged Short still match, because ToFdiDataValue widens Short into
                // IntValue, so the as cast succeeds.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.IntValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.IntValue;
                return new Fdi.DataTypes.RangeValue<int>(
                    new Fdi.DataTypes.Range<int>(minvalue, maxvalue));
            }
            else if (dataValue is RangeValue<TimeSpan>)
            {
                var rangeValue = dataValue as RangeValue<TimeSpan>;
                if (rangeValue == null || rangeValue.Value == null)
                {
                    return new Fdi.DataTypes.RangeValue<TimeSpan>();
                }

                // TimeSpan bounds are unboxed to TimeSpan and wrapped as TimeSpanValue.
                var minvalue = rangeValue.Value.MinValue.ToFdiDataValue() as Fdi.DataTypes.TimeSpanValue;
                var maxvalue = rangeValue.Value.MaxValue.ToFdiDataValue() as Fdi.DataTypes.TimeSpanValue;
                return new Fdi.DataTypes.RangeValue<TimeSpan>(
                    new Fdi.DataTypes.Range<TimeSpan>(minvalue, maxvalue));
            }
            else
            {
                // Also reached for a null dataValue, since no is test matches null.
                throw new InvalidOperationException("Unknown DMS Data Value type.");
            }
        }

        /// <summary>
        /// Convert a UI moniteritem specifier to a UFDI moniter item specifier
        /// </summary>
        /// <param name="moniterItemSpecifierToAdd">The FDI monitor item specifier</param>
        /// <returns>The converted UFDI moniter item specifier</returns>
        internal static uDTMList<UFDI.MonitoredItemSpecifier> ToUFdiMoniterItemSpecifiers(
                    this FdiList<Fdi.DeviceAccess.MonitoredItemSpecifier> moniterItemSpecifierToAdd)
        {
            // Unlike the read path, a null list is rejected with ArgumentNullException instead of
            // mapping to null.
            if (moniterItemSpecifierToAdd == null)
            {
                throw new ArgumentNullException(nameof(moniterItemSpecifierToAdd));
            }

            var uFdiItemSpecifiers = new uDTMList<UFDI.MonitoredItemSpecifier>();
            // The lambda runs once per element; items that are null or have no Node are skipped,
            // so the output can be shorter than the input.
            moniterItemSpecifierToAdd.ForEach(m =>
            {
                if (m != null && m.Node != null)
                {
                    // The node specifier is built inline from the path and online flag, the same
                    // two fields ToUFdiNodeSpecifier copies.
                    var uDFIMoniterNodeSpecifier = new UFDI.NodeSpecifier(m.Node.NodePath, m.Node.UseOnline);
                    UFDI.ArrayIndexRange arrayRange = null;
                    if (m.Range != null)
                    {
                        // As with read specifiers, start and end indices are copied without
                        // checking their order.
                        arrayRange = new UFDI.ArrayIndexRange(m.Range.StartIndex, m.Range.EndIndex);
                    }

                    // Attribute, client handle and sampling interval are copied unchanged; the
                    // same ClientHandle field appears again on converted change notifications.
                    var uFdiItemSpecifier = new UFDI.MonitoredItemSpecifier(
                        uDFIMoniterNodeSpecifier, m.Attribute, arrayRange, m.ClientHandle, m.SamplingInterval);

                    uFdiItemSpecifiers.Add(uFdiItemSpecifier);
                }
            });

            return uFdiItemSpecifiers;
        }

        /// <summary>
        /// Converts UFDI writeresult to an FDI write result
        /// </summary>
        /// <param name="writeResults">The write results</param>
        /// <returns>Converted FDI write result</returns>
        internal static FdiList<Fdi.DeviceAccess.WriteResult> ToFdiWriteResult(this uDTMList<UFDI.WriteResult> writeResults)
        {
            // A null list throws here rather than returning null.
            if (writeResults == null)
            {
                throw new ArgumentNullException(nameof(writeResults));
            }

            var results = new FdiList<Fdi.DeviceAccess.WriteResult>();
            foreach (var result in writeResults)
            {
                if (result != null)
                {
                    Fdi.DataTypes.LocalizedText resultText = null;
                    Fdi.DeviceAccess.InnerErrorInfo innerErrorInfo = null;
                    // Error info is carried over only when its ErrorText is present; otherwise the
                    // FDI result gets null error info.
                    if (result.InnerErrorInfo != null && result.InnerErrorInfo.ErrorText != null)
                    {
                        resultText = new Fdi.DataTypes.LocalizedText(result.InnerErrorInfo.ErrorText.Text, result.InnerErrorInfo.ErrorText.Locale);
                        innerErrorInfo = new Fdi.DeviceAccess.InnerErrorInfo(result.InnerErrorInfo.SymbolicId, resultText);
                    }

                    // Only the result code and the error info are copied into each FDI write
                    // result.
                    results.Add(new Fdi.DeviceAccess.WriteResult(result.ResultCode, innerErrorInfo));
                }
            }

            return results;
        }

        /// <summary>
        /// Convert FDI writeSpecifiers to UFDI writeSpecifiers
        /// </summary>
        /// <param name="writeSpecifiers">The fdi write specifiers</param>
        /// <returns>Converted UFDI write specifiers</returns>
        internal static uDTMList<UFDI.WriteSpecifier> ToUFdiWriteSpecifier(this FdiList<Fdi.DeviceAccess.WriteSpecifier> writeSpecifiers)
        {
            // A null list throws ArgumentNullException, whereas a null element below is merely
            // skipped.
            if (writeSpecifiers == null)
            {
                throw new ArgumentNullException(nameof(writeSpecifiers));
            }

            var uFdiWriteSpecifiers = new uDTMList<UFDI.WriteSpecifier>();

            foreach (var input in writeSpecifiers)
            {
                if (input != null)
                {
                    UFDI.ArrayIndexRange range = null;
                    if (input.Range != null)
                    {
                        range = new UFDI.ArrayIndexRange(input.Range.StartIndex, input.Range.EndIndex);
                    }

                    // Node and Value both go through null-tolerant extensions, so a missing node
                    // or value becomes null; a value whose tag has no case in ToUFdiDataValue
                    // throws and stops the whole conversion.
                    uFdiWriteSpecifiers.Add(new UFDI.WriteSpecifier(input.Node.ToUFdiNodeSpecifier(), input.Value.ToUFdiDataValue(), range));
                }
            }

            return uFdiWriteSpecifiers;
        }

        /// <summary>
        /// Convert an FDI data value into a UFDI data value
        /// </summary>
        /// <param name="value">fdi data value</param>
        /// <returns>special case of the standard class</returns>
        internal static DataValue ToUFdiDataValue(this Fdi.DataTypes.DataValue value)
        {
            // Null converts to null, so a write specifier without a value yields a null uFDI
            // value.
            if (value == null)
            {
                return null;
            }

            // Covers scalar tags plus EUInfo and LocalizedText; there are no cases for enum, array
            // or range tags here, so such values reach the default and throw
            // InvalidOperationException.
            switch (value.DataType)
            {
                case Fdi.DataTypes.DataType.Null:
                    return new NullValue();

                case Fdi.DataTypes.DataType.Float:
                    // As in the reverse direction, each cast is an exact unbox of the boxed
                    // payload, so the payload's runtime type must match the tag.
                    return new FloatValue((float)value.Value);

                case Fdi.DataTypes.DataType.Double:
                    return new DoubleValue((double)value.Value);

                case Fdi.DataTypes.DataType.AccessRights:
                    return new AccessRightsValue((AccessRight)value.Value);

                case Fdi.DataTypes.DataType.Binary:
                    // Binary takes the bytes from the typed FDI BinaryValue wrapper, mirroring the
                    // reverse direction.
                    return new BinaryValue(((Fdi.DataTypes.BinaryValue)value).Value);

                case Fdi.DataTypes.DataType.Bool:
                    return new BooleanValue((bool)value.Value);

                case Fdi.DataTypes.DataType.Byte:
                    return new ByteValue((byte)value.Value);

                case Fdi.DataTypes.DataType.DateTime:
                    return new DateTimeValue((DateTime)value.Value);

                case Fdi.DataTypes.DataType.EUInfo:
                    // A missing display name leaves the uFDI display name null, while the unit id
                    // is copied unchanged.
                    var euinfo = value.Value as Fdi.DataTypes.EUInfo;
                    LocalizedText displayNameEuInfo = null;
                    if (euinfo != null && euinfo.DisplayName != null)
                    {
                        displayNameEuInfo = new LocalizedText(euinfo.DisplayName.Text, euinfo.DisplayName.Locale);
                    }

                    return new EUInfoValue(new EUInfo(euinfo.UnitId, displayNameEuInfo));

                case Fdi.DataTypes.DataType.Int:
                    return new IntValue((int)value.Value);

                case Fdi.DataTypes.DataType.LocalizedText:
                    // A null or foreign payload gives an empty uFDI localized text value instead
                    // of an error.
                    var localizedText = value.Value as Fdi.DataTypes.LocalizedText;
                    if (localizedText == null)
                    {
                        return new LocalizedTextValue();
                    }

                    return new LocalizedTextValue(new LocalizedText(localizedText.Text, localizedText.Locale));

                case Fdi.DataTypes.DataType.Long:
                    return new LongValue((long)value.Value);

                case Fdi.DataTypes.DataType.SByte:
                    return new SByteValue((sbyte)value.Value);

                case Fdi.DataTypes.DataType.Short:
                    // Short is unboxed as short and widened into an IntValue, the same mapping the
                    // reverse converter uses.
                    return new IntValue((short)value.Value);

                case Fdi.DataTypes.DataType.String:
                    return new StringValue((string)value.Value);

                case Fdi.DataTypes.DataType.TimeSpan:
                    return new TimeSpanValue((TimeSpan)value.Value);

                case Fdi.DataTypes.DataType.UInt:
                    return new UIntValue((uint)value.Value);

                case Fdi.DataTypes.DataType.ULong:
                    return new ULongValue((ulong)value.Value);

                case Fdi.DataTypes.DataType.UShort:
                    return new UShortValue((ushort)value.Value);

                default:
                    // Any tag without a case above throws, which also aborts the calling write
                    // specifier conversion.
                    throw new InvalidOperationException("Unknown Data Value type.");
            }
        }

        /// <summary>
        /// Converts the UFDI change notification data to the FDI change notification data
        /// </summary>
        /// <param name="notificationDatas">The notification datas</param>
        /// <returns>Returns FDI change notification data</returns>
        internal static FdiList<Fdi.DeviceAccess.ChangeNotificationData> ToFdiChangeNotificationData(this uDTMList<UFDI.ChangeNotificationData> notificationDatas)
        {
            // A null list throws ArgumentNullException.
            if (notificationDatas == null)
            {
                throw new ArgumentNullException(nameof(notificationDatas));
            }

            var changeNotificationDatas = new FdiList<Fdi.DeviceAccess.ChangeNotificationData>();
            foreach (var notificationData in notificationDatas)
            {
                // Notifications without a value are skipped entirely, so they never reach the FDI
                // side even when they carry error info or a status code.
                if (notificationData != null && notificationData.Value != null)
                {
                    var dataValue = notificationData.Value.ToFdiDataValue();

                    // resultText needs no initial value because it is only read inside the branch
                    // that assigns it.
                    Fdi.DataTypes.LocalizedText resultText;
                    Fdi.DeviceAccess.InnerErrorInfo innerErrorInfo = null;
                    if (notificationData.InnerErrorInfo != null && notificationData.InnerErrorInfo.ErrorText != null)
                    {
                        resultText = new Fdi.DataTypes.LocalizedText(notificationData.InnerErrorInfo.ErrorText.Text, notificationData.InnerErrorInfo.ErrorText.Locale);
                        innerErrorInfo = new Fdi.DeviceAccess.InnerErrorInfo(notificationData.InnerErrorInfo.SymbolicId, resultText);
                    }

                    // Status code, both timestamps, the client handle and error info pass through
                    // unchanged alongside the converted value.
                    var changedValue = new Fdi.DeviceAccess.ChangeNotificationData(
                            dataValue,
                            notificationData.StatusCode,
                            notificationData.SourceTimestamp,
                            notificationData.ServerTimestamp,
                            notificationData.ClientHandle,
                            innerErrorInfo
                        );
                    changeNotificationDatas.Add(changedValue);
                }
            }

            return changeNotificationDatas;
        }

        /// <summary>
        /// Converts FDI auditTrail notification to UFDI auditTrail notification
        /// </summary>
        /// <param name="auditTrailNotifications">The auditTrail notifications.</param>
        /// <returns>Converted UFDI auditTrail notification</returns>
        internal static uDTMList<AuditTrailNotification> ToUFdiAuditTrailNotification(this FdiList<Fdi.Frame.AuditTrail.AuditTrailNotification> auditTrailNotifications)
        {
            // A null list throws ArgumentNullException rather than yielding an empty list.
            if (auditTrailNotifications == null)
            {
                throw new ArgumentNullException(nameof(auditTrailNotifications));
            }

            var cAuditTrailNotification = new uDTMList<AuditTrailNotification>();
            foreach (var input in auditTrailNotifications)
            {
                if (input != null)
                {
                    // Only the descriptor is carried into each uFDI notification; null
                    // notifications are dropped.
                    cAuditTrailNotification.Add(new AuditTrailNotification(input.Descriptor));
                }
            }

            return cAuditTrailNotification;
        }

        /// <summary>
        /// Converts UFDI host properties to a set of FDI host properties
        /// </summary>
        /// <param name="hostProperties">The host properties.</param>
        /// <returns>Converted FDI host properties</returns>
        internal static FdiList<Fdi.Frame.HostProperty> ToFdiHostProperty(this uDTMList<uFDI.Infrastructure.Frame.HostProperty> hostProperties)
        {
            // A null list throws ArgumentNullException.
            if (hostProperties == null)
            {
                throw new ArgumentNullException(nameof(hostProperties));
            }

            var fdiHostProperties = new FdiList<Fdi.Frame.HostProperty>();
            foreach (var hostProperty in hostProperties)
            {
                if (hostProperty != null)
                {
                    // Key and value are copied by assignment, and duplicate keys are neither
                    // merged nor checked, so each one appears in the output.
                    fdiHostProperties.Add(new Fdi.Frame.HostProperty() { Key = hostProperty.Key, Value = hostProperty.Value });
                }
            }

            return fdiHostProperties;
        }

        /// <summary>
        /// Convert fdi user setting to ufdi user setting
        /// </summary>
        /// <param name="userSettings">The user settings.</param>
        /// <returns>Converted UFDI user settings.</returns>
        internal static uDTMList<uFDI.Infrastructure.Frame.UserSetting> TouFdiUserSetting(this FdiList<Fdi.Frame.UserSetting> userSettings)
        {
            // A null list throws ArgumentNullException.
            if (userSettings == null)
            {
                throw new ArgumentNullException(nameof(userSettings));
            }

            var uFdiUserSetting = new uDTMList<uFDI.Infrastructure.Frame.UserSetting>();
            foreach (var userSetting in userSettings)
            {
                if (userSetting != null)
                {
                    // Each setting is rebuilt from its name and value; duplicate names pass
                    // through unchanged.
                    uFdiUserSetting.Add(new uFDI.Infrastructure.Frame.UserSetting(userSetting.Name, userSetting.Value));
                }
            }

            return uFdiUserSetting;
        }

        /// <summary>
        /// Conversion of UFDI user setting to FDI user setting
        /// </summary>
        /// <param name="userSettings">The user settings.</param>
        /// <returns>Converted FDI user setting.</returns>
        internal static FdiList<Fdi.Frame.UserSetting> ToFdiUserSetting(this uDTMList<uFDI.Infrastructure.Frame.UserSetting> userSettings)
        {
            // A null list throws ArgumentNullException, the same rule as the reverse conversion
            // above.
            if (userSettings == null)
            {
                throw new ArgumentNullException(nameof(userSettings));
            }

            var fdiUserSetting = new FdiList<Fdi.Frame.UserSetting>();
            foreach (var userSetting in userSettings)
            {
                if (userSetting != null)
                {
                    // Name and value are copied into a new FDI setting; null entries are skipped.
                    fdiUserSetting.Add(new Fdi.Frame.UserSetting(userSetting.Name, userSetting.Value));
                }
            }

            return fdiUserSetting;
        }

        /// <summary>
        /// Convert UFDI initImport reponse to FDI initImport response
        /// </summary>
        /// <param name="importResponse">The import response.</param>
        /// <returns>Converted FDI initImport response</returns>
        internal static Fdi.Frame.ImportExport.InitImportResponse ToFdiInitImportResponse(this InitImportResponse importResponse)
        {
            // A null response throws ArgumentNullException instead of mapping to null.
            if (importResponse == null)
            {
                throw new ArgumentNullException(nameof(importResponse));
            }

            // The file handle, full file name and selected filter index are copied one to one into
            // a new FDI response.
            return new Fdi.Frame.ImportExport.InitImportResponse()
            {
                FileHandle = importResponse.FileHandle,
                FullyQualifiedFileName = importResponse.FullyQualifiedFileName,
                SelectedFilterIndex = importResponse.SelectedFilterIndex,
            };
        }

        /// <summary>
        /// Convert UFDI initExport reponse to FDI initExport response
        /// </summary>
        /// <param name="importResponse">The import response.</param>
        /// <returns>Converted FDI initExport response</returns>
        internal static Fdi.Frame.ImportExport.InitExportResponse ToFdiInitExportResponse(this InitExportResponse importResponse)
        {
            // Mirrors the import converter, with importResponse naming the export response here.
            if (importResponse == null)
            {
                throw new ArgumentNullException(nameof(importResponse));
            }

            return new Fdi.Frame.ImportExport.InitExportResponse()
            {
                FileHandle = importResponse.FileHandle,
                FullyQualifiedFileName = importResponse.FullyQualifiedFileName,
                SelectedFilterIndex = importResponse.SelectedFilterIndex,
            };
        }

        /// <summary>
        /// Convert FDI actionItems to UFDI actionItems
        /// </summary>
        /// <param name="actionItems">The action Items</param>
        /// <returns>Converted UFDI actionItems</returns>
        internal static uDTMList<uFDI.Infrastructure.Dtm.Ui.StandardActionItem> ToUFdiStandardActionItems(this FdiList<Fdi.Dtm.Ui.StandardActionItem> actionItems)
        {
            // A null list throws ArgumentNullException.
            if (actionItems == null)
            {
                throw new ArgumentNullException(nameof(actionItems));
            }

            var uFdiStandardActionItems = new uDTMList<uFDI.Infrastructure.Dtm.Ui.StandardActionItem>();
            foreach (var actionItem in actionItems)
            {
                if (actionItem != null)
                {
                    // Standard items carry only the enabled flag and the action id.
                    uFdiStandardActionItems.Add(new uFDI.Infrastructure.Dtm.Ui.StandardActionItem(actionItem.Enabled, actionItem.ActionId));
                }
            }

            return uFdiStandardActionItems;
        }

        /// <summary>
        /// Convert FDI actionItems to UFDI actionItems
        /// </summary>
        /// <param name="actionItems">The action Items</param>
        /// <returns>Converted UFDI actionItems</returns>
        internal static uDTMList<uFDI.Infrastructure.Dtm.Ui.ApplicationSpecificActionItem> ToUFdiCustomActionItems(this FdiList<Fdi.Dtm.Ui.ApplicationSpecificActionItem> actionItems)
        {
            // A null list throws ArgumentNullException.
            if (actionItems == null)
            {
                throw new ArgumentNullException(nameof(actionItems));
            }

            var uFdiCustomActionItems = new uDTMList<uFDI.Infrastructure.Dtm.Ui.ApplicationSpecificActionItem>();
            foreach (var actionItem in actionItems)
            {
                if (actionItem != null)
                {
                    // Application-specific items also carry a label and descriptor, passed after
                    // the enabled flag and action id.
                    uFdiCustomActionItems.Add(new uFDI.Infrastructure.Dtm.Ui.ApplicationSpecificActionItem(actionItem.Enabled, actionItem.ActionId, actionItem.Label, actionItem.Descriptor));
                }
            }

            return uFdiCustomActionItems;
        }

        /// <summary>
        /// Method to convert uFDI unsubscribeResults collection to fDI unsubscribeResults collection
        /// </summary>
        /// <param name="uipHostUnsubscribeResult">The list of UFDI unsubscribeResults to be converted</param>
        /// <returns>Converted FDI unsubscribeResults</returns>
        internal static FdiList<Fdi.DeviceAccess.UnsubscribeResult> ToFdiUnsubscribeResult(this uDTMList<UFDI.UnsubscribeResult> uipHostUnsubscribeResult)
        {
            // A null list throws ArgumentNullException.
            if (uipHostUnsubscribeResult == null)
            {
                throw new ArgumentNullException(nameof(uipHostUnsubscribeResult));
            }

            var fdiSubscribeResults = new FdiList<Fdi.DeviceAccess.UnsubscribeResult>();
            // Each non-null result is reduced to its result code, and null entries are dropped.
            uipHostUnsubscribeResult.ForEach(usr =>
            {
                if (usr != null)
                {
                    var fdiSubscribeResult = new Fdi.DeviceAccess.UnsubscribeResult(usr.ResultCode);
                    fdiSubscribeResults.Add(fdiSubscribeResult);
                }
            });

            return fdiSubscribeResults;
        }
    }
}
