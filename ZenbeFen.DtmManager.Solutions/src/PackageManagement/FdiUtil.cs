using System;
using System.Globalization;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    internal static class FdiUtil
    {
        /// <summary>
        /// Transforms a hexadecimal string to a decimal.
        /// </summary>
        /// <param name="hex">Hexadecimal as string.</param>
        /// <returns>Decimal value.</returns>
        public static int HexStringToDecimal(this string hex)
        {
            // Null and empty input both throw ArgumentNullException.
            if (string.IsNullOrEmpty(hex))
            {
                throw new ArgumentNullException(nameof(hex));
            }

            // Removes the 0x prefix without regard to case, e.g. "0x1A" becomes "1a" and returns
            // 26. Text that cannot be parsed gives 0, because the TryParse result is not checked.
            hex = hex.ToLower().Replace("0x", "");
            int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InstalledUICulture, out var num);
            return num;
        }
    }
}
