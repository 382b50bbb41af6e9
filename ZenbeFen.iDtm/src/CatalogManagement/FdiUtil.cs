/*
 * Converts hex text to an int, e.g. "0x1A" gives 26; the text is lower-cased and every "0x" is
 * removed before parsing. Null or empty text throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
internal static class FdiUtil
{
    public static int HexStringToDecimal(this string hex)
    {
        if (string.IsNullOrEmpty(hex))
        {
            throw new ArgumentNullException(nameof(hex));
        }
        hex = hex.ToLower().Replace("0x", "");
        // The TryParse result is not checked, so text that does not parse yields 0.
        int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InstalledUICulture, out var result);
        return result;
    }
}
