/*
 * Decides whether a device type is licensed, checking exclusions first, then the any-type flag,
 * then inclusions. For example, 'any,-2-E8-28' still rejects a type that matches the excluded
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     Format is described in <see cref="DeviceTypeLicenseParser" />.
    /// </summary>
    public class DeviceTypeLicense
    {
        public DeviceTypeLicense(
            bool anyDeviceTypeAllowed,
            IEnumerable<DeviceTypeLicenseEntry> includedDeviceTypes = null,
            IEnumerable<DeviceTypeLicenseEntry> excludedDeviceTypes = null)
        {
            AnyDeviceTypeAllowed = anyDeviceTypeAllowed;
            // ToArray runs the lazy ParseEntry projections that DeviceTypeLicenseParser.Parse
            // passes in, so a malformed entry throws here. Null becomes an empty array, so
            // IsLicensed never sees null.
            IncludedDeviceTypes = includedDeviceTypes?.ToArray() ?? Array.Empty<DeviceTypeLicenseEntry>();
            ExcludedDeviceTypes = excludedDeviceTypes?.ToArray() ?? Array.Empty<DeviceTypeLicenseEntry>();
        }

        public bool AnyDeviceTypeAllowed { get; }

        public DeviceTypeLicenseEntry[] IncludedDeviceTypes { get; }

        public DeviceTypeLicenseEntry[] ExcludedDeviceTypes { get; }

        public bool IsLicensed(EddGuid deviceType)
        {
            if (ExcludedDeviceTypes.Any(entry => entry.Match(deviceType)))
            {
                return false;
            }

            if (AnyDeviceTypeAllowed)
            {
                return true;
            }

            // Reached only when the any flag is off; an empty inclusion list then licenses
            // nothing.
            if (IncludedDeviceTypes.Any(entry => entry.Match(deviceType)))
            {
                return true;
            }

            return false;
        }
    }
}
