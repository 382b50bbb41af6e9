using System;
using System.IO;
using System.Xml.Linq;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// Loads the decrypted DtmConfiguration element of a product settings file into plain string
    /// properties; all values stay unparsed strings. The licence details common to the product settings
    /// (vendor, name, id, header settings, languages, EDD GUID version, licence key, host application) are
    /// those of IDtmLicenseV4.
    /// </summary>
    public sealed class ProductSettings : IDtmLicenseV4
    {
        public const string FileName = "ProductSettings.idtml";

        public string AllowAllSupportedLanguages { get; set; }
        public string DeviceTypeLicense { get; set; }

        public static ProductSettings FromFolder(string folderName)
        {
            return FromFile(Path.Combine(folderName, FileName));
        }

        public static ProductSettings FromFile(string fileName)
        {
            // The file is decrypted with the shared licence reader key before parsing, so a plain
            // XML file here would not parse.
            var xContent = DtmLicense.Decrypt(fileName, DtmLicenseReaderBase.Key);
            var dtmConfig = XDocument
                .Parse(xContent)
                .Root
                .Element("DtmConfiguration");

            // Only AllowAllSupportedLanguages and HostApplication may be absent and come back
            // null; every other attribute missing throws InvalidOperationException naming the
            // file.
            return new ProductSettings()
            {
                DtmId = GetAttributeValue(dtmConfig, "DtmId", fileName),
                DtmName = GetAttributeValue(dtmConfig, "DtmName", fileName),
                DtmVendor = GetAttributeValue(dtmConfig, "DtmVendor", fileName),
                DtmHeaderSettings = GetAttributeValue(dtmConfig, "DtmHeaderSettings", fileName),
                SupportedLanguages = GetAttributeValue(dtmConfig, "SupportedLanguages", fileName),
                AllowAllSupportedLanguages = GetOptionalAttributeValue(dtmConfig, "AllowAllSupportedLanguages", fileName),
                EddGuidVersion = GetAttributeValue(dtmConfig, "EddGuidVersion", fileName),
                HostApplication = GetOptionalAttributeValue(dtmConfig, "HostApplication", fileName),
                DeviceTypeLicense = GetAttributeValue(dtmConfig, "DeviceTypeLicense", fileName),
                // The optional licence public key is stored Base64-encoded and kept as the UTF-8 text it decodes to.
                LicensePublicKey = DecodeOptional(GetOptionalAttributeValue(dtmConfig, "LicensePublicKey", fileName))
            };
        }

        /// <summary>
        /// Attribute returns null when missing, so Value throws; the catch turns that into a
        /// message with the attribute and file name.
        /// </summary>
        private static string GetAttributeValue(XElement xe, string attributeName, string fileName)
        {
            try
            {
                return xe.Attribute(attributeName).Value;
            }
            catch
            {
                throw new InvalidOperationException($"The '{attributeName}' attribute is missing in file '{fileName}'.");
            }
        }

        private static string DecodeOptional(string base64)
        {
            return base64 == null ? null : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        private static string GetOptionalAttributeValue(XElement xe, string attributeName, string fileName)
        {
            return xe.Attribute(attributeName)?.Value;
        }

    }
}
