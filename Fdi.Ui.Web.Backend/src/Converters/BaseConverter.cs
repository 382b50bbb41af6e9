/*
 * Shared helpers for the JSON converters. They hold a fixed list of converter instances for a
 * serializer to use. They also read optional request tokens into a node path with an online flag,
 * an attribute enum and an index range, with defaults for absent values. One writer shapes inner
 * error info into an anonymous object for a response.
 */
using System;
using System.Collections.Generic;
using Fdi.DeviceAccess;
using Fdi.Ui.Web.Backend.Models;
using Fdi.Ui.Web.Backend.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fdi.Ui.Web.Backend.Converters
{
    public static class BaseConverter
    {
        /// <summary>
        /// Runs once before any member is first used; AllConverters holds exactly these twelve
        /// instances, so a new converter class is only included if an instance is added here.
        /// </summary>
        static BaseConverter()
        {
            AllConverters = new JsonConverter[]
            {
                new BrowseResultResponseConverter(),
                new FinishOpenDefaultApplicationConverter(),
                new MonitoredItemIdConverter(),
                new MonitoredItemSpecifierConverter(),
                new ReadImportResponseConverter(),
                new ReadSpecifierConverter(),
                new ReadResultResponseConverter(),
                new SubscribeConverter(),
                new WriteExportConverter(),
                new WriteOpenDefaultApplicationConverter(),
                new WriteResultResponseConverter(),
                new WriteSpecifierConverter()
            };
        }

        public static IReadOnlyList<JsonConverter> AllConverters { get; private set; }

        /// <summary>
        /// Returns (string.Empty, false) when the whole token is null or empty, but (null, false)
        /// when the token exists without nodePath, so callers can get two different empty paths;
        /// {"nodePath":"a/b"} gives ("a/b", false).
        /// </summary>
        public static (string nodePath, bool useOnline) ReadNodeSpecifier(JToken nodeJToken)
        {
            if (nodeJToken.IsNullOrEmpty())
            {
                return (string.Empty, false);
            }

            string nodePath = null;
            bool useOnline = false;
            JToken nodePathJToken = nodeJToken["nodePath"];
            if (!nodePathJToken.IsNullOrEmpty())
            {
                nodePath = nodePathJToken.Value<string>();
            }

            JToken useOnlineJToken = nodeJToken["useOnline"];
            if (!useOnlineJToken.IsNullOrEmpty())
            {
                useOnline = useOnlineJToken.Value<bool>();
            }

            return (nodePath, useOnline);
        }

        /// <summary>
        /// An absent or empty token yields AttributeType.NONE; otherwise the string must match a
        /// member name with exact case, or Enum.Parse throws.
        /// </summary>
        public static AttributeType ReadAttribute(JToken attributeJToken)
        {
            if (attributeJToken.IsNullOrEmpty())
            {
                return AttributeType.NONE;
            }

            return (AttributeType) Enum.Parse(typeof(AttributeType), attributeJToken.Value<string>());
        }

        /// <summary>
        /// Returns null for a missing range rather than an empty range; each missing bound defaults
        /// to 0, so {"endIndex":5} becomes (0, 5), and a negative bound throws during the uint
        /// conversion.
        /// </summary>
        public static ArrayIndexRange ReadArrayIndexRange(JToken rangeJToken)
        {
            if (rangeJToken.IsNullOrEmpty())
            {
                return null;
            }

            uint startIndex = 0;
            JToken startIndexJToken = rangeJToken["startIndex"];
            if (!startIndexJToken.IsNullOrEmpty())
            {
                startIndex = startIndexJToken.Value<uint>();
            }

            uint endIndex = 0;
            JToken endIndexJToken = rangeJToken["endIndex"];
            if (!endIndexJToken.IsNullOrEmpty())
            {
                endIndex = endIndexJToken.Value<uint>();
            }

            return new ArrayIndexRange(startIndex, endIndex);
        }

        /// <summary>
        /// Returns null so a missing inner error serializes as null; text and locale are null when
        /// ErrorText is null.
        /// </summary>
        public static object WriteInnerErrorInfoJson(InnerErrorInfo innerErrorInfo)
        {
            if (innerErrorInfo == null)
            {
                return null;
            }

            return new
            {
                innerErrorId = innerErrorInfo.SymbolicId,
                innerErrorText = new
                {
                    text = innerErrorInfo?.ErrorText?.Text,
                    locale = innerErrorInfo?.ErrorText?.Locale
                }
            };
        }
    }
}
