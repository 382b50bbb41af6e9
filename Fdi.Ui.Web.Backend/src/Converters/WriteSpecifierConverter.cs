/*
 * Turns a JSON write request into a WriteSpecifier: ReadJson loads the object, takes the node path
 * and online flag from the node section, builds a typed DataValue from the value section through
 * SetDataValue, and adds an ArrayIndexRange when a range section is present. Missing required
 * parts raise FdiWebRequestMissingArgumentException naming the key, unknown type codes raise
 * FdiWebRequestUnknownDataTypeException, and format or cast failures while building the value are
 * rewrapped as FdiWebRequestTypeMissmatchException. SetDataValue recurses for ranges and arrays
 * and uses the two child-token helpers for engineering-unit info; writing JSON is not supported.
 */
using System;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Ui.Web.Backend.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Converters
{
    internal class WriteSpecifierConverter : BaseJsonConverter
    {
        /// <summary>
        /// Matches the exact type only, so types derived from WriteSpecifier are not handled by
        /// this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(WriteSpecifier);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loads the whole request object at once so its sections can be read by key in any
            // order.
            var item = JObject.Load(reader);

            string nodePath = null;
            bool useOnline = false;
            // The node section is required, and inside it both nodePath and useOnline are
            // required; a missing one stops parsing before the value is read.
            var nodeObj = item["node"];
            if (!nodeObj.IsNullOrEmpty())
            {
                JToken nodePathObj = nodeObj["nodePath"];
                if (!nodePathObj.IsNullOrEmpty())
                {
                    nodePath = nodePathObj.Value<string>();
                }
                else
                {
                    throw new FdiWebRequestMissingArgumentException("nodePath", nodePathObj);
                }

                JToken useOnlineObj = nodeObj["useOnline"];
                if (!useOnlineObj.IsNullOrEmpty())
                {
                    useOnline = useOnlineObj.Value<bool>();
                }
                else
                {
                    throw new FdiWebRequestMissingArgumentException("useOnline", useOnlineObj);
                }
            }
            else
            {
                throw new FdiWebRequestMissingArgumentException("node", nodeObj);
            }

            DataValue dataValue = null;
            DataType dataType = DataType.None;
            // The value section is required and must hold both a raw value and a numeric dataType
            // code.
            var valueObj = item["value"];
            if (!valueObj.IsNullOrEmpty())
            {
                JToken valueObjVal = valueObj["value"];
                if (!valueObjVal.IsNullOrEmpty())
                {
                    JToken valueObjDataType = valueObj["dataType"];
                    if (!valueObjDataType.IsNullOrEmpty())
                    {
                        // The code is cast straight to the enum, so an integer with no matching
                        // member passes the cast and is then rejected by the IsDefined check.
                        dataType = (DataType)valueObjDataType.Value<int>();
                        if (!Enum.IsDefined(typeof(DataType), dataType))
                        {
                            throw new FdiWebRequestUnknownDataTypeException((int)dataType, valueObjDataType);
                        }
                    }
                    else
                    {
                        throw new FdiWebRequestMissingArgumentException("dataType", valueObjVal);
                    }
                }
                else
                {
                    throw new FdiWebRequestMissingArgumentException("value", valueObjVal);
                }

                // Only value building is wrapped, and recursion for ranges and arrays runs inside
                // it, so a FormatException or InvalidCastException from any nested element is
                // reported with the outer dataType and the node path; any other exception
                // propagates unchanged.
                try
                {
                    dataValue = SetDataValue(dataType, valueObjVal);
                }
                catch (Exception ex)
                {
                    if (ex is FormatException ||
                        ex is InvalidCastException)
                    {
                        throw new FdiWebRequestTypeMissmatchException(valueObjVal.ToString(), (int)dataType, nodePath, valueObjVal, ex);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else
            {
                throw new FdiWebRequestMissingArgumentException("value", valueObj);
            }

            // The range section is optional and leaves the range null when absent; when present,
            // startIndex and endIndex are both required and are passed on as read.
            ArrayIndexRange arrayIndexRange = null;
            var rangeObj = item["range"];
            if (!rangeObj.IsNullOrEmpty())
            {
                uint startIndex = 0;
                var startIndexObj = rangeObj["startIndex"];
                if (!startIndexObj.IsNullOrEmpty())
                {
                    startIndex = startIndexObj.Value<uint>();
                }
                else
                {
                    throw new FdiWebRequestMissingArgumentException("startIndex", startIndexObj);
                }

                uint endIndex = 0;
                var endIndexObj = rangeObj["endIndex"];
                if (!endIndexObj.IsNullOrEmpty())
                {
                    endIndex = endIndexObj.Value<uint>();
                }
                else
                {
                    throw new FdiWebRequestMissingArgumentException("endIndex", endIndexObj);
                }

                arrayIndexRange = new ArrayIndexRange(startIndex, endIndex);
            }

            return new WriteSpecifier(
                    new NodeSpecifier(nodePath, useOnline),
                    dataValue,
                    arrayIndexRange
                );
        }

        /// <summary>
        /// With CanWrite false the serializer only uses this converter for reading, and WriteJson
        /// throws if called directly.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The null-conditional defaults matter for nested calls: the top-level value is already
        /// checked for presence, but range bounds and array elements reach here with a null token
        /// when their value key is missing, giving 0, false, DateTime.MinValue or a zero TimeSpan.
        /// </summary>
        private static DataValue SetDataValue(DataType type, JToken value)
        {
            switch (type)
            {
                case DataType.Float:
                    return new FloatValue(value?.Value<float>() ?? 0f);
                case DataType.Double:
                    return new DoubleValue(value?.Value<double>() ?? 0d);
                case DataType.Byte:
                    return new ByteValue(value?.Value<byte>() ?? 0);
                case DataType.SByte:
                    return new SByteValue(value?.Value<sbyte>() ?? 0);
                case DataType.Integer:
                    return new IntValue(value?.Value<int>() ?? 0);
                case DataType.Short:
                    return new ShortValue(value?.Value<short>() ?? 0);
                case DataType.Long:
                    return new LongValue(value?.Value<long>() ?? 0);
                case DataType.UShort:
                    return new UShortValue(value?.Value<ushort>() ?? 0);
                case DataType.UInteger:
                    return new UIntValue(value?.Value<uint>() ?? 0);
                case DataType.ULong:
                    return new ULongValue(value?.Value<ulong>() ?? 0);
                case DataType.DateTime:
                    return new DateTimeValue(value?.Value<DateTime>() ?? DateTime.MinValue);
                case DataType.TimeSpan:
                    // The span is read as a string and parsed, so "01:30:00" becomes one hour
                    // thirty minutes; unparseable text raises a FormatException that is reported
                    // as a type mismatch.
                    string timespan = (value?.Value<string>()) ?? "00:00:00";
                    return new TimeSpanValue(TimeSpan.Parse(timespan));
                case DataType.String:
                    return new StringValue(value?.Value<string>() ?? null);
                case DataType.ByteString:
                    return new BinaryValue(ConvertJsonByteArrayToDotNetByteArray(value));
                case DataType.Enum:
                    // Expects an object with an index and a label holding text and locale; a
                    // missing index becomes 0 and missing label parts become null.
                    return new EnumValue(value?["index"]?.Value<int>() ?? 0,
                        new LocalizedText(value?["label"]?["text"]?.Value<string>(),
                        value?["label"]?["locale"]?.Value<string>()));
                case DataType.Boolean:
                    return new BooleanValue(value?.Value<bool>() ?? false);
                // The element type is read only from the low bound's dataType, and the high bound
                // is converted with that same type, so a high dataType is ignored.
                case DataType.Range:
                    var rangeDataType = (DataType?)value?["low"]?["dataType"]?.Value<int>();
                    if (!Enum.IsDefined(typeof(DataType), rangeDataType))
                    {
                        throw new FdiWebRequestUnknownDataTypeException((int)rangeDataType, value);
                    }

                    var range = (DataType)rangeDataType;
                    SetDataValue(range, value?["low"]?["value"]);
                    SetDataValue(range, value?["high"]?["value"]);
                    // Each case rebuilds both bounds and narrows them with as, which yields null
                    // for a bound that is not a DataValue of the matching type; element types
                    // without a case here, such as Enum or Array, fall to the default and are
                    // rejected.
                    switch (range)
                    {
                        case DataType.Float:
                            return new RangeValue<float>(SetDataValue(range, value?["low"]?["value"]) as DataValue<float>, SetDataValue(range, value?["high"]?["value"]) as DataValue<float>);
                        case DataType.Double:
                            return new RangeValue<double>(SetDataValue(range, value?["low"]?["value"]) as DataValue<double>, SetDataValue(range, value?["high"]?["value"]) as DataValue<double>);
                        case DataType.Byte:
                            return new RangeValue<byte>(SetDataValue(range, value?["low"]?["value"]) as DataValue<byte>, SetDataValue(range, value?["high"]?["value"]) as DataValue<byte>);
                        case DataType.SByte:
                            return new RangeValue<sbyte>(SetDataValue(range, value?["low"]?["value"]) as DataValue<sbyte>, SetDataValue(range, value?["high"]?["value"]) as DataValue<sbyte>);
                        case DataType.Integer:
                            return new RangeValue<int>(SetDataValue(range, value?["low"]?["value"]) as DataValue<int>, SetDataValue(range, value?["high"]?["value"]) as DataValue<int>);
                        case DataType.Short:
                            return new RangeValue<short>(SetDataValue(range, value?["low"]?["value"]) as DataValue<short>, SetDataValue(range, value?["high"]?["value"]) as DataValue<short>);
                        case DataType.Long:
                            return new RangeValue<long>(SetDataValue(range, value?["low"]?["value"]) as DataValue<long>, SetDataValue(range, value?["high"]?["value"]) as DataValue<long>);
                        case DataType.UShort:
                            return new RangeValue<ushort>(SetDataValue(range, value?["low"]?["value"]) as DataValue<ushort>, SetDataValue(range, value?["high"]?["value"]) as DataValue<ushort>);
                        case DataType.UInteger:
                            return new RangeValue<uint>(SetDataValue(range, value?["low"]?["value"]) as DataValue<uint>, SetDataValue(range, value?["high"]?["value"]) as DataValue<uint>);
                        case DataType.ULong:
                            return new RangeValue<ulong>(SetDataValue(range, value?["low"]?["value"]) as DataValue<ulong>, SetDataValue(range, value?["high"]?["value"]) as DataValue<ulong>);
                        case DataType.DateTime:
                            return new RangeValue<DateTime>(SetDataValue(range, value?["low"]?["value"]) as DataValue<DateTime>, SetDataValue(range, value?["high"]?["value"]) as DataValue<DateTime>);
                        case DataType.TimeSpan:
                            return new RangeValue<TimeSpan>(SetDataValue(range, value?["low"]?["value"]) as DataValue<TimeSpan>, SetDataValue(range, value?["high"]?["value"]) as DataValue<TimeSpan>);
                        case DataType.String:
                            return new RangeValue<string>(SetDataValue(range, value?["low"]?["value"]) as DataValue<string>, SetDataValue(range, value?["high"]?["value"]) as DataValue<string>);
                        case DataType.ByteString:
                            return new RangeValue<byte[]>(SetDataValue(range, value?["low"]?["value"]) as DataValue<byte[]>, SetDataValue(range, value?["high"]?["value"]) as DataValue<byte[]>);
                        case DataType.Boolean:
                            return new RangeValue<bool>(SetDataValue(range, value?["low"]?["value"]) as DataValue<bool>, SetDataValue(range, value?["high"]?["value"]) as DataValue<bool>);
                        // A None element type gives a range whose two bounds are NullValue
                        // instances typed as int.
                        case DataType.None:
                            return new RangeValue<int>((DataValue<int>)new NullValue(), (DataValue<int>)new NullValue());
                        default:
                            throw new FdiWebRequestUnknownDataTypeException((int)range, value);
                    }
                case DataType.AccessRightsValue:
                    // The integer is cast straight to AccessRight; a missing token gives 0.
                    return new AccessRightsValue((AccessRight)(value?.Value<int>() ?? 0));
                case DataType.LocalizedTextValue:
                    return new LocalizedTextValue(new LocalizedText(value?["text"]?.Value<string>(), value?["locale"]?.Value<string>()));
                case DataType.Array:
                    // The token must be a JSON array; any other token fails this cast with an
                    // InvalidCastException, which is reported as a type mismatch.
                    var arr = (JArray)value;
                    var dataT = (dynamic)arr.First;
                    // The element type comes from the first element's dataType alone, and every
                    // element's value is converted with it, so [{dataType: d, value: 1},
                    // {dataType: d, value: 2}] yields a two-entry ArrayValue of type d.
                    var arrdatatype = (DataType)(int)dataT.dataType;
                    var list = new FdiList<DataValue>();
                    foreach (var val in arr)
                    {
                        list.Add(SetDataValue(arrdatatype, val["value"]));
                    }
                    return new ArrayValue<DataValue>(list);
                case DataType.EuInfo:
                    // displayName, with its text and locale, and unitId are required, while
                    // description is optional but needs both text and locale when present.
                    JToken displayNameObj = GetChildToken("displayName", value);
                    string displayNameWord = GetValueFromChildToken<string>("text", displayNameObj);
                    string displayNameLocale = GetValueFromChildToken<string>("locale", displayNameObj);
                    LocalizedText displayName = new LocalizedText(displayNameWord, displayNameLocale);

                    LocalizedText localizedTextDesc = null;
                    JToken localizedTextDescObj = GetChildToken("description", value, true);
                    if (!localizedTextDescObj.IsNullOrEmpty())
                    {
                        string displayDescWord = GetValueFromChildToken<string>("text", localizedTextDescObj);
                        string displayDescLocale = GetValueFromChildToken<string>("locale", localizedTextDescObj);
                        localizedTextDesc = new LocalizedText(displayDescWord, displayDescLocale);
                    }

                    int unitId = GetValueFromChildToken<int>("unitId", value);

                    var euInfo = new EUInfo(unitId, displayName, localizedTextDesc);
                    return new EUInfoValue(euInfo);
                // A None code at the top level still needs a non-empty value token, but the
                // token's content is ignored.
                case DataType.None:
                    return new NullValue();
                default:
                    throw new FdiWebRequestUnknownDataTypeException((int)type, value);
            }
        }

        /// <summary>
        /// Returns the child token under the key, or null when it is missing and marked optional;
        /// otherwise a missing child raises a missing-argument exception naming the key.
        /// </summary>
        private static JToken GetChildToken(string childTokenKey, JToken parentJToken, bool isOptionalValue = false)
        {
            JToken childTokenObj = parentJToken[childTokenKey];
            if (childTokenObj.IsNullOrEmpty())
            {
                if (isOptionalValue)
                {
                    return null;
                }
                else
                {
                    throw new FdiWebRequestMissingArgumentException(childTokenKey, childTokenObj);
                }
            }

            return childTokenObj;
        }

        /// <summary>
        /// Works like GetChildToken but converts the found token with Value&lt;T&gt;; an optional
        /// missing child yields default(T), such as 0 for int or null for string.
        /// </summary>
        private static T GetValueFromChildToken<T>(string childTokenKey, JToken parentJToken, bool isOptionalValue = false)
        {
            JToken localObj = parentJToken[childTokenKey];
            if (localObj.IsNullOrEmpty())
            {
                if (isOptionalValue)
                {
                    return default(T);
                }
                else
                {
                    throw new FdiWebRequestMissingArgumentException(childTokenKey, localObj);
                }
            }

            return localObj.Value<T>();
        }
    }
}
