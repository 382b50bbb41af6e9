namespace ZenbeFen.FdiDtm.FunctionManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZenbeFen.FdiDtm.Data.Queries;

    /// <summary>
    /// Chooses which installed UIP serves the UIP a device type names. The installed UIP must have the same
    /// major version and at least the named version; of those the highest is taken. A device type that
    /// names no readable version takes the highest installed one.
    /// </summary>
    internal static class UipVersionMatcher
    {
        public static DbUipInformation MatchSupportedUipVersion(DbSupportedUip supportedUip, IEnumerable<DbUipInformation> installedUips)
        {
            var candidates = (installedUips ?? Enumerable.Empty<DbUipInformation>())
                .Select(uip => new { Uip = uip, Version = ParseVersion(uip.UipVersion) })
                .Where(c => c.Version != null)
                .ToList();
            var required = ParseVersion(supportedUip?.Version);
            if (required != null)
            {
                candidates = candidates.Where(c => c.Version.Major == required.Major && c.Version >= required).ToList();
            }
            return candidates.OrderByDescending(c => c.Version).Select(c => c.Uip).FirstOrDefault();
        }

        private static Version ParseVersion(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            var trimmed = text.Trim();
            // "2" alone is version 2.0.
            return Version.TryParse(trimmed.Contains(".") ? trimmed : trimmed + ".0", out var version) ? version : null;
        }
    }
}
