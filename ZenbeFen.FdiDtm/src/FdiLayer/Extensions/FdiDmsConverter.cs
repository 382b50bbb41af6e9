/*
 * Translates values between the device model services layer and the host-facing device access
 * layer, in both directions, and maps service status codes to host exceptions. Results such as
 * browse, read, write, subscribe and commit results flow outward: they are copied into host types,
 * and null fields are filled with defaults such as empty strings or the current time. Requests
 * such as read and write specifiers, values and monitored items flow inward: they are checked
 * against the caller's UseOnline flag before they are copied. Subscribe and monitored-item
 * conversions share a caller-owned id mapper. A subscribe result must be converted, which
 * registers its ids, before the monitored item ids it produced can be converted back.
 */
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Communication;
using Fdi.DeviceModelServices.Managed.Errors;
using Fdi.FdiStandard;
using Fdi.FdiStandard.Communication;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices.DmsHostIdMapping;
using System;
using System.Collections.Generic;
using System.Linq;
using ArrayIndexRange = Fdi.DeviceAccess.ArrayIndexRange;
using BrowseResult = Fdi.DeviceAccess.BrowseResult;
using MonitoredItemSpecifier = Fdi.DeviceAccess.MonitoredItemSpecifier;
using NodeSpecifier = Fdi.DeviceAccess.NodeSpecifier;
using StatusCode = Fdi.DeviceModelServices.Managed.StatusCode;
using WriteResult = Fdi.DeviceAccess.WriteResult;

namespace ZenbeFen.FdiDtm.FdiLayer.Extensions
{
    /// <summary>
    /// Extension class to convert from Dms to Fdi datatypes.
    /// </summary>
    internal static partial class FdiDmsConverter
    {
        /// <summary>
        /// Extension to convert from Dms to Fdi browse results.
        /// </summary>
        /// <param name="dmsBrowseResult">
        /// The Dms browse result to extend.
        /// </param>
        /// <returns>
        /// The Fdi browse result.
        /// </returns>
        public static Fdi.DeviceAccess.BrowseResult ToFdiBrowseResult(this Fdi.DeviceModelServices.Managed.BrowseResult dmsBrowseResult)
        {
            // Copies only the node path, name and label; a null input throws here because no null
            // check is made before the fields are read.
            return new Fdi.DeviceAccess.BrowseResult(dmsBrowseResult.NodePath, dmsBrowseResult.Name, dmsBrowseResult.Label);
        }

        /// <summary>
        /// Extension method to convert from the Dms browse result list
        /// to the Fdi browse result list.
        /// </summary>
        /// <param name="dmsList">
        /// The Dms list to convert.
        /// </param>
        /// <returns>
        /// The Fdi browse result list.
        /// </returns>
        public static Fdi.FdiList<BrowseResult> ToFdiBrowseResultList(this IEnumerable<Fdi.DeviceModelServices.Managed.BrowseResult> dmsList)
        {
            // The list is built from a projection of each entry; there is no null check on the
            // input sequence, and a null element would fail inside ToFdiBrowseResult.
            Fdi.FdiList<Fdi.DeviceAccess.BrowseResult> fdiBrowseResultList = new Fdi.FdiList<BrowseResult>();
            fdiBrowseResultList.AddRange(dmsList.Select(entry => entry.ToFdiBrowseResult()));
            return fdiBrowseResultList;
        }

        /// <summary>
        /// Converts write results to host write results. A null input gives an empty list, and null
        /// entries are skipped, so three inputs with one null give a list of two whose positions no
        /// longer match the inputs.
        /// </summary>
        internal static Fdi.FdiList<Fdi.DeviceAccess.WriteResult> ToFdiWriteResultList(this IEnumerable<Fdi.DeviceModelServices.Managed.WriteResult> writeResultToConvert)
        {
            List<Fdi.DeviceAccess.WriteResult> innerReturnList = new List<WriteResult>();
            if (writeResultToConvert != null)
            {
                foreach (Fdi.DeviceModelServices.Managed.WriteResult writeResult in writeResultToConvert)
                {
                    if (writeResult != null)
                    {
                        // The extension call is safe on a null InnerErrorInfo because
                        // ToFdiInnerErrorInfo returns null for a null argument instead of
                        // dereferencing it.
                        innerReturnList.Add(new WriteResult(writeResult.ResultCode, writeResult.InnerErrorInfo.ToFdiInnerErrorInfo()));
                    }
                }
            }

            return new FdiList<WriteResult>(innerReturnList.ToArray());
        }

        /// <summary>
        /// A null input gives an empty list rather than null. Null elements are kept as null
        /// entries, because ToFdiReadResult returns null for them.
        /// </summary>
        internal static Fdi.FdiList<Fdi.DeviceAccess.ReadResult> ToFdiReadResultList(this IEnumerable<Fdi.DeviceModelServices.Managed.ReadResult> resultToConvert)
        {
            Fdi.FdiList<Fdi.DeviceAccess.ReadResult> returnList = new FdiList<Fdi.DeviceAccess.ReadResult>();
            if (resultToConvert != null)
            {
                // ToArray converts every element right away, so each timestamp taken inside
                // ToFdiReadResult reflects the time of this call and not a later enumeration.
                returnList = new FdiList<Fdi.DeviceAccess.ReadResult>(resultToConvert.Select(i => i.ToFdiReadResult()).ToArray());
            }

            return returnList;
        }

        /// <summary>
        /// Builds a host read result from a service read result: the value is converted only when
        /// present, and the source timestamp is filled in when unset. A null input returns null
        /// instead of throwing.
        /// </summary>
        internal static Fdi.DeviceAccess.ReadResult ToFdiReadResult(this Fdi.DeviceModelServices.Managed.ReadResult dmsResult)
        {
            Fdi.DeviceAccess.ReadResult convertedResult = null;
            if (dmsResult != null)
            {
                Fdi.DataTypes.DataValue fdiValue = null;
                if (dmsResult.Value != null)
                {
                    fdiValue = dmsResult.Value.ToFdiDataValue();
                }

                DateTime timestamp = dmsResult.SourceTimestamp;
                // An unset source timestamp is replaced by the current local time. Any other stamp,
                // such as one from yesterday at 23:59, is kept as it is.
                if (dmsResult.SourceTimestamp == default(DateTime))
                {
                    timestamp = DateTime.Now;
                }

                // The server timestamp is always the moment of conversion, so for an unset source
                // stamp the two timestamps come from two separate calls to DateTime.Now.
                convertedResult = new Fdi.DeviceAccess.ReadResult(
                    fdiValue,
                    dmsResult.StatusCode,
                    timestamp,
                    DateTime.Now,
                    dmsResult.InnerErrorInfo.ToFdiInnerErrorInfo());
            }

            return convertedResult;
        }

        /// <summary>
        /// Returns a lazy projection, or null for a null list. Mismatch exceptions from
        /// ToDmsReadSpecifier surface only when the caller enumerates the result, and each
        /// enumeration converts all the elements again.
        /// </summary>
        internal static IEnumerable<Fdi.DeviceModelServices.Managed.ReadSpecifier> ToDmsReadSpecifierList(this FdiList<Fdi.DeviceAccess.ReadSpecifier> readSpecifierlist, bool useOnlineExpected)
        {
            if (readSpecifierlist != null)
            {
                return readSpecifierlist.Select(i => i.ToDmsReadSpecifier(useOnlineExpected));
            }

            return null;
        }

        /// <summary>
        /// Specifiers with a null node or an empty node path become null entries instead of
        /// failing. Only a node whose UseOnline flag differs from the expected edit context is
        /// rejected.
        /// </summary>
        internal static Fdi.DeviceModelServices.Managed.ReadSpecifier ToDmsReadSpecifier(this Fdi.DeviceAccess.ReadSpecifier readSpecifier, bool useOnlineExpected)
        {
            Fdi.DeviceModelServices.Managed.ReadSpecifier dmsResult = null;
            if (readSpecifier != null
                && readSpecifier.Node != null
                && !string.IsNullOrEmpty(readSpecifier.Node.NodePath))
            {
                if (readSpecifier.Node.UseOnline != useOnlineExpected)
                {
                    // A read mismatch raises InvalidOperationException, whereas the matching write
                    // check raises FdiInvalidNodeException, so callers catching one type will not
                    // see the other.
                    throw new InvalidOperationException(
                        string.Format("The Node '{0}' is specified with UseOnline='{1}' that is not consistent with current EditContext.", readSpecifier.Node.NodePath, readSpecifier.Node.UseOnline));
                }

                // Only the node path and attribute are passed on; the UseOnline flag is consumed
                // by the check above and does not reach the service request.
                dmsResult = new Fdi.DeviceModelServices.Managed.ReadSpecifier(
                    readSpecifier.Node.NodePath,
                    readSpecifier.Attribute);
            }

            return dmsResult;
        }

        /// <summary>
        /// Unlike the read variant, a null list yields an empty array rather than null. The
        /// non-null branch is lazy, so UseOnline mismatches throw when the caller enumerates the
        /// sequence.
        /// </summary>
        internal static IEnumerable<Fdi.DeviceModelServices.Managed.WriteSpecifier> ToDmsWriteSpecifierList(this FdiList<Fdi.DeviceAccess.WriteSpecifier> writeSpecifierList, bool useOnlineExpected)
        {
            IEnumerable<Fdi.DeviceModelServices.Managed.WriteSpecifier> result;
            if (writeSpecifierList != null)
            {
                result = writeSpecifierList.Select(s => s.ToDmsWriteSpecifier(useOnlineExpected));
            }
            else
            {
                result = new Fdi.DeviceModelServices.Managed.WriteSpecifier[0];
            }

            return result;
        }

        /// <summary>
        /// Follows the same rules as ToDmsReadSpecifier: a missing node or an empty path gives
        /// null, and a UseOnline mismatch throws. It also converts the value, so a null value is
        /// sent as a null service value.
        /// </summary>
        internal static Fdi.DeviceModelServices.Managed.WriteSpecifier ToDmsWriteSpecifier(this Fdi.DeviceAccess.WriteSpecifier writeSpecifier, bool useOnlineExpected)
        {
            Fdi.DeviceModelServices.Managed.WriteSpecifier dmsResult = null;
            if (writeSpecifier != null
                && writeSpecifier.Node != null
                && !string.IsNullOrEmpty(writeSpecifier.Node.NodePath))
            {
                if (writeSpecifier.Node.UseOnline != useOnlineExpected)
                {
                    throw new FdiInvalidNodeException(
                        string.Format("The Node '{0}' is specified with UseOnline='{1}' that is not consistent with current EditContext.", writeSpecifier.Node.NodePath, writeSpecifier.Node.UseOnline));
                }

                Fdi.DeviceModelServices.Managed.Value dmsValue = null;
                if (writeSpecifier.Value != null)
                {
                    // ToDmsValue can throw InvalidOperationException for unsupported data types
                    // and InvalidCastException when the stored object does not match the declared
                    // DataType.
                    dmsValue = writeSpecifier.Value.ToDmsValue();
                }

                dmsResult = new Fdi.DeviceModelServices.Managed.WriteSpecifier(writeSpecifier.Node.NodePath, dmsValue);
            }

            return dmsResult;
        }

        /// <summary>
        /// Returns null for null input. Each string field is normalised from null or empty to
        /// string.Empty, so the host error info and its localized text never carry a null string.
        /// </summary>
        internal static Fdi.DeviceAccess.InnerErrorInfo ToFdiInnerErrorInfo(this Fdi.DeviceModelServices.Managed.InnerErrorInfo dmsInnerErrorInfo)
        {
            Fdi.DeviceAccess.InnerErrorInfo converted = null;
            if (dmsInnerErrorInfo != null)
            {
                var symbolicId = string.IsNullOrEmpty(dmsInnerErrorInfo.SymbolicId) ? string.Empty : dmsInnerErrorInfo.SymbolicId;
                var errorText = string.IsNullOrEmpty(dmsInnerErrorInfo.ErrorText) ? string.Empty : dmsInnerErrorInfo.ErrorText;
                var errorLocale = string.IsNullOrEmpty(dmsInnerErrorInfo.ErrorLocale) ? string.Empty : dmsInnerErrorInfo.ErrorLocale;
                converted = new Fdi.DeviceAccess.InnerErrorInfo(symbolicId, new Fdi.DataTypes.LocalizedText(errorText, errorLocale));
            }

            return converted;
        }

        /// <summary>
        /// Converts subscribe results and registers a host-to-service monitored item mapping for
        /// each one. A null sequence returns null. ToArray forces every registration to happen
        /// during this call, which later ToDmsMonitoredItemId lookups depend on.
        /// </summary>
        internal static Fdi.FdiList<Fdi.DeviceAccess.SubscribeResult> ToFdiSubscribeResultList(
            this IEnumerable<Fdi.DeviceModelServices.Managed.SubscribeResult> dmsSubscribeResultList,
            string instanceId,
            Fdi.DeviceAccess.SubscriptionId subscriptionId,
            DmsHostIdMapper<Fdi.DeviceAccess.MonitoredItemId> monitoredItemIdMapper)
        {
            if (dmsSubscribeResultList != null)
            {
                return new FdiList<Fdi.DeviceAccess.SubscribeResult>(dmsSubscribeResultList.Select(
                    s =>
                    s.ToFdiSubscribeResult(instanceId, subscriptionId, monitoredItemIdMapper)).ToArray());
            }

            return null;
        }

        /// <summary>
        /// Null results map to null and register nothing. Otherwise the service-side monitored item
        /// id is paired with a new host MonitoredItemId under the given instance and subscription.
        /// The mapped HostId is what the caller gets back.
        /// </summary>
        internal static Fdi.DeviceAccess.SubscribeResult ToFdiSubscribeResult(
            this Fdi.DeviceModelServices.Managed.SubscribeResult subscribeResult,
            string instanceId,
            Fdi.DeviceAccess.SubscriptionId subscriptionId,
            DmsHostIdMapper<Fdi.DeviceAccess.MonitoredItemId> monitoredItemIdMapper)
        {
            if (subscribeResult is null)
            {
                return null;
            }

            var mapItem = new DmsHostMonitoredItemId(instanceId, subscriptionId, new Fdi.DeviceAccess.MonitoredItemId(), subscribeResult.MonitoredItemId.Id);
            // Registration must happen before the host id is handed out, because unsubscribe and
            // remove paths translate host ids back through this same mapper.
            monitoredItemIdMapper.Register(mapItem);
            return new Fdi.DeviceAccess.SubscribeResult(subscribeResult.ResultCode, mapItem.HostId, subscribeResult.RevisedSamplingInterval);
        }

        /// <summary>
        /// Keeps only the result code; a null input gives null, which then appears as a null entry
        /// in the list conversion.
        /// </summary>
        internal static Fdi.DeviceAccess.UnsubscribeResult ToUnsubscribeResult(this Fdi.DeviceModelServices.Managed.UnsubscribeResult unsubscribeResult)
        {
            if (unsubscribeResult is null)
            {
                return null;
            }

            return new Fdi.DeviceAccess.UnsubscribeResult(unsubscribeResult.ResultCode);
        }

        /// <summary>
        /// A null sequence returns null, unlike the read and write result lists, which return empty
        /// lists. ToArray converts eagerly.
        /// </summary>
        internal static Fdi.FdiList<Fdi.DeviceAccess.UnsubscribeResult> ToFdiUnsubscribeResultList(this IEnumerable<Fdi.DeviceModelServices.Managed.UnsubscribeResult> unsubscribeResult)
        {
            if (unsubscribeResult is not null)
            {
                return new FdiList<Fdi.DeviceAccess.UnsubscribeResult>(unsubscribeResult.Select(r => r.ToUnsubscribeResult()).ToArray());
            }

            return null;
        }

        /// <summary>
        /// Translates host monitored item ids back to service ids through the mapper that
        /// ToFdiSubscribeResult filled. The projection is lazy, so mapper lookups run when the
        /// result is enumerated; ids registered or removed in between affect the outcome.
        /// </summary>
        internal static IEnumerable<Fdi.DeviceModelServices.Managed.MonitoredItemId> ToDmsMonitoredItemId(this IEnumerable<Fdi.DeviceAccess.MonitoredItemId> monitoredItemIdList, DmsHostIdMapper<Fdi.DeviceAccess.MonitoredItemId> monitoredItemIdMapper)
        {
            IEnumerable<Fdi.DeviceModelServices.Managed.MonitoredItemId> result = null;

            if (monitoredItemIdList is not null)
            {
                result = monitoredItemIdList
                        .Select(monitoredItemIdMapper.GetDmsID)
                        .Select(i => new Fdi.DeviceModelServices.Managed.MonitoredItemId(i));
            }

            return result;
        }

        /// <summary>
        /// Returns null for a null input, otherwise a lazy projection; unlike the read and write
        /// specifiers, no UseOnline check is applied to monitored items.
        /// </summary>
        internal static IEnumerable<Fdi.DeviceModelServices.Managed.MonitoredItemSpecifier> ToDmsMonitoredItemSpecifiers(this IEnumerable<Fdi.DeviceAccess.MonitoredItemSpecifier> monitoredItemsToAdd)
        {
            if (monitoredItemsToAdd == null)
            {
                return null;
            }

            return monitoredItemsToAdd.Select(ToDmsMonitoredItemSpecifier);
        }

        private static Fdi.DeviceModelServices.Managed.MonitoredItemSpecifier ToDmsMonitoredItemSpecifier(
            this Fdi.DeviceAccess.MonitoredItemSpecifier monitoredItemSpecifier)
        {
            // A null node yields an empty node id, and a node with an empty path is replaced by
            // the fixed root UID path in ToNodeId.
            string nodeId = ToNodeId(monitoredItemSpecifier.Node);

            Fdi.DeviceModelServices.Managed.AttributeType attribute = monitoredItemSpecifier.Attribute;

            uint clientHandle = monitoredItemSpecifier.ClientHandle;

            uint samplingInterval = monitoredItemSpecifier.SamplingInterval;

            // The presence of an index range selects the service constructor overload. Without a
            // range, the overload that takes no range argument is used rather than passing null.
            if (monitoredItemSpecifier.Range != null)
            {
                Fdi.DeviceModelServices.Managed.ArrayIndexRange indexRange = monitoredItemSpecifier.Range.ToDmsArrayIndexRange();

                return new Fdi.DeviceModelServices.Managed.MonitoredItemSpecifier(
                    nodeId,
                    attribute,
                    indexRange,
                    clientHandle,
                    samplingInterval);
            }
            else
            {
                return new Fdi.DeviceModelServices.Managed.MonitoredItemSpecifier(
                    nodeId,
                    attribute,
                    clientHandle,
                    samplingInterval);
            }
        }

        /// <summary>
        /// Maps the three supported protocols one to one. Any other enum value, including an
        /// undefined numeric value, throws ArgumentOutOfRangeException carrying that value.
        /// </summary>
        public static Fdi.DeviceModelServices.Managed.Communication.CommunicationProtocol ToDmsCommunicationProtocol(this Common.CommunicationProtocol communicationProtocol)
        {
            switch (communicationProtocol)
            {
                case Common.CommunicationProtocol.HART:
                    return Fdi.DeviceModelServices.Managed.Communication.CommunicationProtocol.Hart;
                case Common.CommunicationProtocol.Profibus:
                    return Fdi.DeviceModelServices.Managed.Communication.CommunicationProtocol.Profibus;
                case Common.CommunicationProtocol.Profinet:
                    return Fdi.DeviceModelServices.Managed.Communication.CommunicationProtocol.Profinet;
                default:
                    throw new ArgumentOutOfRangeException(nameof(communicationProtocol), communicationProtocol, null);
            }
        }

        public static Fdi.DeviceModelServices.Managed.ArrayIndexRange ToDmsArrayIndexRange(this Fdi.DeviceAccess.ArrayIndexRange arrayIndexRange)
        {
            // Copies start and end indices unchanged; no check is made here that start is less
            // than or equal to end.
            return new Fdi.DeviceModelServices.Managed.ArrayIndexRange(arrayIndexRange.StartIndex, arrayIndexRange.EndIndex);
        }

        /// <summary>
        /// Null node gives string.Empty, a null or empty path gives the fixed root UID path, and
        /// any other path is used as is.
        /// </summary>
        private static string ToNodeId(NodeSpecifier node)
        {
            string nodeId = string.Empty;
            if (node != null)
            {
                // NodePath can be NullOrEmpty so we don't use it as NodeId.
                if (string.IsNullOrEmpty(node.NodePath))
                {
                    nodeId = "/root_menu/UID";
                }
                else
                {
                    nodeId = node.NodePath;
                }
            }

            return nodeId;
        }

        /// <summary>
        /// Removes a trailing "/UID" compared case-insensitively: "/a/b/UID" and "/a/b/uid" both
        /// become "/a/b", while "UID" alone is returned unchanged because it lacks the slash. A
        /// null input returns null.
        /// </summary>
        public static string CutUid(this string nodePath)
        {
            if (nodePath is not null && nodePath.EndsWith("/UID", System.StringComparison.OrdinalIgnoreCase))
            {
                // Four characters are cut, matching the length of the "/UID" suffix tested above.
                return nodePath.Substring(0, nodePath.Length - 4);
            }
            else
            {
                return nodePath;
            }
        }

        /// <summary>
        /// Selects the service value type from the declared DataType and unboxes the stored object
        /// with a direct cast. A DataType that disagrees with the boxed object, such as Int holding
        /// a long, throws InvalidCastException.
        /// </summary>
        internal static Fdi.DeviceModelServices.Managed.Value ToDmsValue(this Fdi.DataTypes.DataValue fdiValue)
        {
            if (fdiValue == null)
            {
                return null;
            }

            switch (fdiValue.DataType)
            {
                case Fdi.DataTypes.DataType.Byte:
                    return new Fdi.DeviceModelServices.Managed.ByteValue((byte)fdiValue.Value);
                case Fdi.DataTypes.DataType.Int:
                    return new Fdi.DeviceModelServices.Managed.IntValue((int)fdiValue.Value);
                case Fdi.DataTypes.DataType.UInt:
                    return new Fdi.DeviceModelServices.Managed.UIntValue((uint)fdiValue.Value);
                case Fdi.DataTypes.DataType.Long:
                    return new Fdi.DeviceModelServices.Managed.LongValue((long)fdiValue.Value);
                case Fdi.DataTypes.DataType.ULong:
                    return new Fdi.DeviceModelServices.Managed.ULongValue((ulong)fdiValue.Value);
                case Fdi.DataTypes.DataType.Float:
                    return new Fdi.DeviceModelServices.Managed.FloatValue((float)fdiValue.Value);
                case Fdi.DataTypes.DataType.Array:
                    // Array elements are converted recursively through this same method, so nested
                    // arrays are supported and null elements become null service values.
                    return new Fdi.DeviceModelServices.Managed.ArrayValue(((Fdi.DataTypes.ArrayValue<Fdi.DataTypes.DataValue>)fdiValue).Value.Select(ToDmsValue).ToArray());
                case Fdi.DataTypes.DataType.Double:
                    return new Fdi.DeviceModelServices.Managed.DoubleValue((double)fdiValue.Value);
                case Fdi.DataTypes.DataType.Boolean:
                    return new Fdi.DeviceModelServices.Managed.BooleanValue((bool)fdiValue.Value);
                case Fdi.DataTypes.DataType.String:
                    return new Fdi.DeviceModelServices.Managed.StringValue((string)fdiValue.Value);
                case Fdi.DataTypes.DataType.Binary:
                    // Binary is the only case that checks the object's runtime type. A null or
                    // non-byte-array value breaks out of the switch and reaches the unknown-type
                    // exception below.
                    if (fdiValue.Value is byte[])
                    {
                        return new Fdi.DeviceModelServices.Managed.BinaryValue((byte[])fdiValue.Value);
                    }

                    break;
                case Fdi.DataTypes.DataType.DateTime:
                    return new Fdi.DeviceModelServices.Managed.DateTimeValue((DateTime)fdiValue.Value);
                case Fdi.DataTypes.DataType.TimeSpan:
                    return new Fdi.DeviceModelServices.Managed.TimeSpanValue((TimeSpan)fdiValue.Value);
                case Fdi.DataTypes.DataType.EUInfo:
                    {
                        // Only the unit id and display name text are carried over; a null display
                        // name becomes empty text, and UnitId is cast to uint.
                        Fdi.DataTypes.EUInfo dataValue = (Fdi.DataTypes.EUInfo)fdiValue.Value;
                        string text = string.Empty;
                        if (dataValue.DisplayName is not null)
                        {
                            text = dataValue.DisplayName.Text;
                        }

                        return new Fdi.DeviceModelServices.Managed.EUInfoValue(new Fdi.DeviceModelServices.Managed.EUInfo((uint)dataValue.UnitId, text));
                    }
            }

            // Reached for any DataType without a case above, as well as for the rejected Binary
            // case.
            throw new InvalidOperationException("Unknown Data Value type.");
        }

        /// <summary>
        /// Builds a typed host range from a service range whose min and max must share a value
        /// type. Each bound is converted to a host value first, and then the case for that shared
        /// type casts both bounds with "as".
        /// </summary>
        private static Fdi.DataTypes.DataValue GetFdiRangeValueFromDmsRange(Fdi.DeviceModelServices.Managed.Range dmsRange)
        {
            // Mismatched bound types, for example an Int min with a Double max, are rejected
            // before any conversion takes place.
            if (dmsRange.Min.GetValueType() != dmsRange.Max.GetValueType())
            {
                throw new InvalidOperationException("Type mismatch of min and max value of dms range.");
            }

            var dataRangeValueType = dmsRange.Min.GetValueType();
            Fdi.DataTypes.DataValue dataValueMin = dmsRange.Min.ToFdiDataValue();
            Fdi.DataTypes.DataValue dataValueMax = dmsRange.Max.ToFdiDataValue();
            switch (dataRangeValueType)
            {
                case Fdi.DeviceModelServices.Managed.ValueType.Boolean:
                    {
                        // The "as" casts in every case return null instead of throwing when the
                        // converted value is not of the expected host type, so the range is then
                        // built with a null bound.
                        Fdi.DataTypes.BooleanValue min = dataValueMin as Fdi.DataTypes.BooleanValue;
                        Fdi.DataTypes.BooleanValue max = dataValueMax as Fdi.DataTypes.BooleanValue;
                        return new Fdi.DataTypes.RangeValue<bool>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.Double:
                    {
                        Fdi.DataTypes.DoubleValue min = dataValueMin as Fdi.DataTypes.DoubleValue;
                        Fdi.DataTypes.DoubleValue max = dataValueMax as Fdi.DataTypes.DoubleValue;
                        return new Fdi.DataTypes.RangeValue<double>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.Byte:
                    {
                        Fdi.DataTypes.ByteValue min = dataValueMin as Fdi.DataTypes.ByteValue;
                        Fdi.DataTypes.ByteValue max = dataValueMax as Fdi.DataTypes.ByteValue;
                        return new Fdi.DataTypes.RangeValue<byte>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.Enum:
                    {
                        Fdi.DataTypes.EnumValue min = dataValueMin as Fdi.DataTypes.EnumValue;
                        Fdi.DataTypes.EnumValue max = dataValueMax as Fdi.DataTypes.EnumValue;
                        return new Fdi.DataTypes.RangeValue<Fdi.DataTypes.EnumEntry>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.EUInfo:
                    {
                        Fdi.DataTypes.EUInfoValue min = dataValueMin as Fdi.DataTypes.EUInfoValue;
                        Fdi.DataTypes.EUInfoValue max = dataValueMax as Fdi.DataTypes.EUInfoValue;
                        return new Fdi.DataTypes.RangeValue<Fdi.DataTypes.EUInfo>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.DateTime:
                    {
                        Fdi.DataTypes.DateTimeValue min = dataValueMin as Fdi.DataTypes.DateTimeValue;
                        Fdi.DataTypes.DateTimeValue max = dataValueMax as Fdi.DataTypes.DateTimeValue;
                        return new Fdi.DataTypes.RangeValue<DateTime>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.Binary:
                    {
                        Fdi.DataTypes.BinaryValue min = dataValueMin as Fdi.DataTypes.BinaryValue;
                        Fdi.DataTypes.BinaryValue max = dataValueMax as Fdi.DataTypes.BinaryValue;
                        return new Fdi.DataTypes.RangeValue<byte[]>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.String:
                    {
                        Fdi.DataTypes.StringValue min = dataValueMin as Fdi.DataTypes.StringValue;
                        Fdi.DataTypes.StringValue max = dataValueMax as Fdi.DataTypes.StringValue;
                        return new Fdi.DataTypes.RangeValue<string>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.Float:
                    {
                        Fdi.DataTypes.FloatValue min = dataValueMin as Fdi.DataTypes.FloatValue;
                        Fdi.DataTypes.FloatValue max = dataValueMax as Fdi.DataTypes.FloatValue;
                        return new Fdi.DataTypes.RangeValue<float>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.ULong:
                    {
                        Fdi.DataTypes.ULongValue min = dataValueMin as Fdi.DataTypes.ULongValue;
                        Fdi.DataTypes.ULongValue max = dataValueMax as Fdi.DataTypes.ULongValue;
                        return new Fdi.DataTypes.RangeValue<ulong>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.Long:
                    {
                        Fdi.DataTypes.LongValue min = dataValueMin as Fdi.DataTypes.LongValue;
                        Fdi.DataTypes.LongValue max = dataValueMax as Fdi.DataTypes.LongValue;
                        return new Fdi.DataTypes.RangeValue<long>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.UInt:
                    {
                        Fdi.DataTypes.UIntValue min = dataValueMin as Fdi.DataTypes.UIntValue;
                        Fdi.DataTypes.UIntValue max = dataValueMax as Fdi.DataTypes.UIntValue;
                        return new Fdi.DataTypes.RangeValue<uint>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.Int:
                    {
                        Fdi.DataTypes.IntValue min = dataValueMin as Fdi.DataTypes.IntValue;
                        Fdi.DataTypes.IntValue max = dataValueMax as Fdi.DataTypes.IntValue;
                        return new Fdi.DataTypes.RangeValue<int>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.TimeSpan:
                    {
                        Fdi.DataTypes.TimeSpanValue min = dataValueMin as Fdi.DataTypes.TimeSpanValue;
                        Fdi.DataTypes.TimeSpanValue max = dataValueMax as Fdi.DataTypes.TimeSpanValue;
                        return new Fdi.DataTypes.RangeValue<TimeSpan>(min, max);
                    }

                case Fdi.DeviceModelServices.Managed.ValueType.Array:
                    {
                        // Array-typed ranges are built the same way as binary ranges, with
                        // BinaryValue bounds and a byte array range.
                        Fdi.DataTypes.BinaryValue min = dataValueMin as Fdi.DataTypes.BinaryValue;
                        Fdi.DataTypes.BinaryValue max = dataValueMax as Fdi.DataTypes.BinaryValue;
                        return new Fdi.DataTypes.RangeValue<byte[]>(min, max);
                    }

                default:
                    throw new InvalidOperationException("Unknown DMS Data Value type.");
            }
        }

        /// <summary>
        /// Maps a service error's status code to the matching host exception, keeping the error
        /// message. Several codes share FdiNotSupportedException, and unknown codes become
        /// FdiUnexpectedErrorException. The exception is returned, not thrown, so callers must
        /// throw it themselves.
        /// </summary>
        internal static Fdi.FdiException ToFdiException(this Fdi.DeviceModelServices.Managed.Errors.Error dmsError)
        {
            if (dmsError is not null)
            {
                switch (dmsError.StatusCode)
                {
                    case StatusCode.FdiAlreadyLocked:
                        return new FdiAlreadyLockedException(dmsError.Message);
                    case StatusCode.FdiInvalidNode:
                        return new FdiInvalidNodeException(dmsError.Message);
                    case StatusCode.FdiInvalidState:
                        return new FdiInvalidStateException(dmsError.Message);
                    case StatusCode.FdiInvalidSubscriptionId:
                        return new FdiInvalidSubscriptionIdException(dmsError.Message);
                    case StatusCode.FdiTimeout:
                        return new FdiTimeoutException(dmsError.Message);
                    case StatusCode.FdiTooManySubscriptions:
                        return new FdiTooManySubscriptionsException(dmsError.Message);
                    case StatusCode.FdiTooManyOperations:
                        return new FdiTooManyOperationsException(dmsError.Message);
                    case StatusCode.FdiNotSupported:
                    // File transfer, user cancel, readability, writability and type mismatch codes
                    // all fall through to FdiNotSupportedException, so callers cannot tell these
                    // apart by exception type.
                    case StatusCode.FdiFileTransferInProgress:
                    case StatusCode.FdiUserCancel:
                    case StatusCode.FdiNotReadable:
                    case StatusCode.FdiNotWritable:
                    case StatusCode.FdiTypeMismatch:
                        return new FdiNotSupportedException(dmsError.Message);
                    case StatusCode.FdiUnexpectedError:
                        return new FdiUnexpectedErrorException(dmsError.Message);
                    case StatusCode.FdiMaxAgeInvalid:
                        return new FdiMaxAgeInvalidException(dmsError.Message);
                    case StatusCode.FdiNothingToDo:
                        return new FdiNothingToDoException(dmsError.Message);
                    default:
                        return new FdiUnexpectedErrorException(dmsError.Message);
                }
            }

            // A null error still yields an exception, this one without a message, so callers can
            // throw the result without a null check.
            return new FdiUnexpectedErrorException();
        }

        /// <summary>
        /// Copies the result code and every failed parameter, keeping their order. Each parameter's
        /// name, label, status and error message are read through the service getters.
        /// </summary>
        internal static EditContextCommitResult ToFdiCommitResult(this Fdi.DeviceModelServices.Managed.CommitResult commitResult)
        {
            var resultList = new List<FailedParameter>();

            foreach (var commitParameter in commitResult.GetFailedParameters())
            {
                resultList.Add(new FailedParameter(
                    commitParameter.GetName(),
                    commitParameter.GetLabel(),
                    commitParameter.GetStatus(),
                    commitParameter.GetErrorMessage()));
            }

            return new EditContextCommitResult(commitResult.GetResultCode(), resultList);
        }

        /// <summary>
        /// Clamps to an integer from 0 to 100. NaN, infinities and negatives give 0, values above
        /// 100 give 100, and 99.6 gives 100.
        /// </summary>
        public static int ToPercent(this float percent)
        {
            if (float.IsNaN(percent) || float.IsInfinity(percent) || percent < 0)
            {
                return 0;
            }
            else if (percent > 100)
            {
                return 100;
            }
            else
            {
                // Convert.ToInt32 rounds to the nearest integer and sends halves to the even
                // neighbour, so 42.5 gives 42 and 43.5 gives 44.
                return Convert.ToInt32(percent);
            }
        }
    }
}
