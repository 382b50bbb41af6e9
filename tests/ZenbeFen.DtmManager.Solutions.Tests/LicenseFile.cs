using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace ZenbeFen.DtmManager.Solutions.Tests
{
    /// <summary>
    /// Writes a device-type licence file (.idtml) signed with a key of the test's own: the first line is the
    /// signature, the rest the Base64 licence XML.
    /// </summary>
    internal static class LicenseFile
    {
        public static string Write(string path, RSACryptoServiceProvider key, XElement license)
        {
            var content = Convert.ToBase64String(Encoding.UTF8.GetBytes(license.ToString()));
            File.WriteAllText(path, Convert.ToBase64String(Sign(key, content)) + "\n" + content);
            return path;
        }

        public static XElement DeviceType(RSACryptoServiceProvider key, int manufacturer, int deviceType, int protocol, bool signed = true)
        {
            var signedText = string.Format(CultureInfo.InvariantCulture, "{0:X8}{1:X4}{2:D}", manufacturer, deviceType, protocol);
            return new XElement("RegisteredDeviceType",
                new XAttribute("ManufacturerId", manufacturer), new XAttribute("DeviceTypeId", deviceType),
                new XAttribute("DeviceTypeName", "Test Transmitter " + deviceType.ToString("X")), new XAttribute("Protocol", protocol),
                new XAttribute("Classification", "SENSOR_PRESSURE"), new XAttribute("Published", "2024-01-01T00:00:00Z"),
                new XAttribute("Signature", Convert.ToBase64String(Sign(key, signed ? signedText : signedText + "0"))));
        }

        private static byte[] Sign(RSACryptoServiceProvider key, string text)
        {
            using (var sha512 = new SHA512Managed())
                return key.SignHash(sha512.ComputeHash(Encoding.UTF8.GetBytes(text)), CryptoConfig.MapNameToOID("SHA512"));
        }
    }
}
