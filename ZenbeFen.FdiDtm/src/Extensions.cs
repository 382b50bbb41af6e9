using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fdt;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.FdiDtm
{
    /// <summary>Conversions the DTM needs between catalog text, FDI and FDT values.</summary>
    internal static class FdiDtmExtensions
    {
        /// <summary>The FDI classification of a catalog classification name; an unknown name is UNIVERSAL.</summary>
        public static ClassificationId ToFdiClassificationId(this string classificationName)
        {
            return Enum.TryParse(classificationName, true, out ClassificationId id) ? id : ClassificationId.UNIVERSAL;
        }

        /// <summary>The FDT classification id of an FDI classification (the same name).</summary>
        public static string ToFdtClassificationId(this ClassificationId classificationId)
        {
            return classificationId.ToString();
        }

        /// <summary>A comma- or semicolon-separated list of languages (e.g. "en-US, de-DE"), trimmed, without empty entries.</summary>
        public static List<string> ToLanguageList(this string languages)
        {
            return (languages ?? string.Empty)
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim())
                .Where(l => l.Length > 0)
                .ToList();
        }

        /// <summary>A version as FDI writes it: major.minor.build, or major.minor when no build is given.</summary>
        public static string ToFdiString(this Version version)
        {
            return version.ToString(version.Build >= 0 ? 3 : 2);
        }

        /// <summary>True for the FDT user level Observer, who may only look.</summary>
        public static bool IsObserver(this UserInfo.UserLevel userLevel)
        {
            return userLevel == UserInfo.UserLevel.Observer;
        }
    }
}

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
    using ZenbeFen.FdiDtm.Core;

    /// <summary>How a progress message without a percentage is meant (information or warning).</summary>
    internal enum ProgressNotificationLevel
    {
        Information,
        Warning,
    }

    internal static class ProgressConnectorExtensions
    {
        /// <summary>Passes a message without progress (0 %); a warning is marked as such in its text.</summary>
        public static void Update(this IProgressConnector progressConnector, ProgressNotificationLevel level, string message)
        {
            progressConnector?.Update(0, level == ProgressNotificationLevel.Warning ? "Warning: " + message : message);
        }
    }
}
