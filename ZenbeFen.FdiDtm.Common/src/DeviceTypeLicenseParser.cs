using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZenbeFen.FdiDtm.Common
{
    public static class DeviceTypeLicenseParser
    {
        public const string DeviceTypeLicenseAny = "any";
        private const string ErrorDeviceTypeLicenseFormat = "Expected comma separated list of entries [any],[-]<hex protocol id>-[hex manufacturer]-[hex device type id]";

        /// <summary>
        ///     Parse a device type license from the string that arrives via the assigned property
        ///     in the license header with key LicensedDeviceTypes:
        ///         A device may be license all types but specific types may be excluded. The formats are:
        ///             <entry>      : 'any', '<hex.protocol-id>' OR '<hex.protocol-id>-<hex.manufacturer>' OR '<hex.protocol-id>-<hex.manufacturer>-<hex.device-type-id>'
        ///             <list>       : '<entry>'
        ///                          : '<entry>,<entry>'
        ///                          : '<entry>,<entry>,...'
        ///                          : '<entry>,-<entry>'
        ///                          : '<entry>,-<entry>,-<entry>,...'
        ///                          : 'any'
        ///                          : 'any,-<entry>'
        ///                          : 'any,-<entry>,-<entry>,...'
        ///             <type-license>: '<list>'
        ///         Examples:
        ///             A.  'any'
        ///             B.  'any,-2-E8-28'
        ///             C.  '2'
        ///             D.  '1'
        /// 
        ///     Meaning:
        ///         A.  All devices are licensed
        ///         B.  All devices, with the exception of the HART devices from manufacturer E8 with device type id 28, are licensed
        ///         C.  Only devices with protocol HART are licensed
        ///         D.  Only devices with protocol Profibus are licensed
        /// </summary>
        public static DeviceTypeLicense Parse(string deviceTypeLicense)
        {
            // Null and whitespace-only input both end in the same ArgumentException.
            if (deviceTypeLicense != null)
            {
                deviceTypeLicense = deviceTypeLicense.Trim();
            }

            if (string.IsNullOrEmpty(deviceTypeLicense))
            {
                throw new ArgumentException(ErrorDeviceTypeLicenseFormat);
            }

            // The prefix match is case sensitive and not bounded by a comma, so 'anything' also
            // sets the flag and leaves 'thing' to be parsed as an entry.
            bool anyDeviceTypeAllowed = deviceTypeLicense.StartsWith(DeviceTypeLicenseAny);
            if (anyDeviceTypeAllowed)
            {
                deviceTypeLicense = deviceTypeLicense.Substring(DeviceTypeLicenseAny.Length);
            }

            List<string> includedEntries = new List<string>();
            List<string> excludedEntries = new List<string>();
            // Empty items are dropped, so 'any,' and '2,,3' parse. A leading '-' marks an
            // exclusion even without 'any', for example '2,-2-E8'.
            foreach (string entry in deviceTypeLicense.Split(',').Select(item => item.Trim())
                .Where(item => !string.IsNullOrEmpty(item)))
            {
                if (entry.StartsWith("-"))
                {
                    excludedEntries.Add(entry.Substring(1));
                }
                else
                {
                    includedEntries.Add(entry);
                }
            }

            // Entries are parsed lazily here and materialized in the DeviceTypeLicense
            // constructor, so format errors surface from that call.
            return new DeviceTypeLicense(
                anyDeviceTypeAllowed,
                includedEntries.Select(ParseEntry),
                excludedEntries.Select(ParseEntry));
        }

        /// <summary>
        ///     Parses the device type entry string (hexadecimal).
        ///     <para>
        ///         5 byt device type entry specifier of device type ID (the EDD GUID uniquely identifies each device type). The format is:
        ///         <para>protocol code[-manufacturer code[-device type id]]</para>
        ///         <para>
        ///             examples for formats:
        ///             1. all devices for Profibus: 1
        ///             2. all devices for HART: 2
        ///             3. all devices for HART manufacturer E8: 2-E8
        ///             4. device type id 28 for HART devices of manufacturer E8: 2-E8-28
        ///         </para>
        ///     </para>
        /// </summary>
        /// <param name="entry">split parts of <see cref="DeviceTypeLicenseParser.Parse" /> as single entry string</param>
        /// <returns></returns>
        private static DeviceTypeLicenseEntry ParseEntry(string entry)
        {
            // Splitting on '-' means an excluded entry must already have its leading '-' removed.
            // '2-E8-28' gives protocol 2, manufacturer 0xE8 (232) and device type 0x28 (40).
            string[] parts = entry.Split('-').Select(item => item.Trim()).ToArray();

            switch (parts.Length)
            {
                case 1:
                    return new DeviceTypeLicenseEntry(ParseProtocol(parts[0], entry));
                case 2:
                    return new DeviceTypeLicenseEntry(ParseProtocol(parts[0], entry),
                        ParseCode("manufacturer", parts[1], entry));
                case 3:
                    return new DeviceTypeLicenseEntry(ParseProtocol(parts[0], entry),
                        ParseCode("manufacturer", parts[1], entry), ParseCode("device type", parts[2], entry));
                default:
                    throw new ArgumentException(
                        "Expected comma separated list of entries [any],[-]<hex protocol id>-[hex manufacturer]-[hex device type id], but invalid entry is found: '" +
                        entry + "' (format is invalid).");
            }
        }

        private static CommunicationProtocol ParseProtocol(string item, string entry)
        {
            // Hex parsing is followed by a check that the byte is a defined CommunicationProtocol
            // value; anything else is rejected. '0A' parses to 10.
            if (byte.TryParse(item, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte protocolByte) &&
                Enum.IsDefined(typeof(CommunicationProtocol), protocolByte) && Enum.TryParse(
                    protocolByte.ToString(CultureInfo.InvariantCulture),
                    out CommunicationProtocol protocol))
            {
                return protocol;
            }

            throw new ArgumentException(
                "Expected comma separated list of entries [any],[-]<hex protocol id>-[hex manufacturer]-[hex device type id], but invalid entry is found: '" +
                entry + "' (protocol is invalid or unknown).");
        }

        private static int ParseCode(string code, string item, string entry)
        {
            // An empty part, as in '2--28', fails here because TryParse rejects empty strings.
            if (int.TryParse(item, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code2))
            {
                return code2;
            }

            throw new ArgumentException(
                "Expected comma separated list of entries [any],[-]<hex protocol id>-[hex manufacturer]-[hex device type id], but invalid entry is found: '" +
                entry + "' (" + code + " is invalid).");
        }
    }
}
