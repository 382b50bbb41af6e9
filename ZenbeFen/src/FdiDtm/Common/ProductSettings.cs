/*
 * Loads product settings from an encrypted file. The file is decrypted with the license reader key
 * and parsed as XML, and the attributes of the root's DtmConfiguration element are copied onto a
 * new ProductSettings. Every attribute except HostApplication is required, and a missing one
 * raises InvalidOperationException naming the attribute and the file. The license public key is
 * stored after Base64 decoding, as UTF-8 text.
 */
using System.Xml.Linq;

namespace ZenbeFen.FdiDtm.Common
{
    public sealed partial class ProductSettings : IDtmLicenseV4
    {
        public const string FileName = "ProductSettings.idtml";

        /// <summary>
        /// Looks for the fixed FileName inside the folder, so the folder C:\Dtm gives
        /// C:\Dtm\ProductSettings.idtml.
        /// </summary>
        public static ProductSettings FromFolder(string folderName)
        {
            var fileName = System.IO.Path.Combine(folderName, FileName);
            return FromFile(fileName);
        }

        public static ProductSettings FromFile(string fileName)
        {
            var xmlString = DtmLicense.Decrypt(fileName, DtmLicenseReaderBase.Key);
            var xDoc = XDocument.Parse(xmlString);
            // A missing DtmConfiguration element leaves this null, so the first GetAttributeValue
            // call fails and reports DtmId as missing.
            var gxeConfigElement = xDoc.Root.Element("DtmConfiguration");
            var gxeConfiguration = new ProductSettings();

            gxeConfiguration.DtmId = GetAttributeValue(gxeConfigElement, "DtmId", fileName);
            gxeConfiguration.DtmName = GetAttributeValue(gxeConfigElement, "DtmName", fileName);
            gxeConfiguration.DtmVendor = GetAttributeValue(gxeConfigElement, "DtmVendor", fileName);
            gxeConfiguration.DtmHeaderSettings = GetAttributeValue(gxeConfigElement, "DtmHeaderSettings", fileName);
            gxeConfiguration.SupportedLanguages = GetAttributeValue(gxeConfigElement, "SupportedLanguages", fileName);
            gxeConfiguration.EddGuidVersion = GetAttributeValue(gxeConfigElement, "EddGuidVersion", fileName);

            var publicKey = GetAttributeValue(gxeConfigElement, "LicensePublicKey", fileName);
            // Invalid Base64 throws FormatException here, outside the missing-attribute wrapper.
            var publicKeyBytes = System.Convert.FromBase64String(publicKey);
            gxeConfiguration.LicensePublicKey = System.Text.Encoding.UTF8.GetString(publicKeyBytes);

            gxeConfiguration.HostApplication = GetOptionalAttributeValue(gxeConfigElement, "HostApplication", fileName);

            return gxeConfiguration;
        }

        private static string GetAttributeValue(XElement xe, string attributeName, string fileName)
        {
            try
            {
                // A missing attribute makes Attribute return null and Value throw; the catch turns
                // that into a message naming the attribute.
                return xe.Attribute(attributeName).Value;
            }
            catch (System.Exception)
            {
                throw new System.InvalidOperationException($"The '{attributeName}' attribute is missing in file '{fileName}'.");
            }
        }

        private static string GetOptionalAttributeValue(XElement xe, string attributeName, string fileName)
        {
            var attrib = xe.Attribute(attributeName);
            return attrib?.Value;
        }
    }
}
