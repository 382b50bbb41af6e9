/*
 * Converts a hex string, with or without a "0x" prefix, to an int.
 */
using System;
using System.Globalization;

namespace ZenbeFen.idtm.CatalogManagement
{
    static class FdiUtil
    {
        public static int HexStringToDecimal(this string hex)
        {
            if (string.IsNullOrEmpty(hex))
                throw new ArgumentNullException("hex");

            // Lowercasing lets "0X" match too, so "0x1A" parses as 26; an unparsable string leaves
            // value at 0.
            hex = hex.ToLower().Replace("0x", "");
            int value;
            int.TryParse(hex, System.Globalization.NumberStyles.HexNumber,
                                 CultureInfo.InstalledUICulture, out value);
            return value;
        }
    }
}
