/*
 * Turns a signed licence file into a DtmLicenseV1 together with a set of flags that describe what
 * was wrong with it. Read first has ReadSignedContent check the RSA signature over the whole file
 * and decode the Base64 body. It then checks the root's Version and SchemaVersion, builds the
 * manufacturer groups and reads the device types. Each device type's own signature is checked with
 * the same public key through IsSigned, and both signature checks end in Verify, which hashes with
 * SHA-512. A failure that makes the whole file unusable returns a null licence, while a bad single
 * entry only adds a flag and is left out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.Solutions.LicenseReader
{
    /// <summary>
    /// Reads a device-type licence file (.idtml): the first line is the Base64 RSA/SHA512 signature over the rest,
    /// the rest is the Base64 licence XML. The root carries SchemaVersion, Version and Published; it holds
    /// Manufacturers elements (Protocol; Manufacturer children with ManufacturerId, Name) and RegisteredDeviceTypes
    /// (RegisteredDeviceType children with the RegisteredDeviceType members as attributes). Each device type is
    /// signed over "{ManufacturerId:X8}{DeviceTypeId:X4}{Protocol}", the text the DTM checks its licences with.
    /// </summary>
    public class LicenseReader : ILicenseReader
    {
        /// <summary>
        /// Only schema 1 is accepted, so a SchemaVersion of "2" or "abc" adds
        /// LicenseFileInvalidSchemaVersionNotSupported.
        /// </summary>
        private const int SupportedSchemaVersion = 1;

        /// <summary>
        /// publicKey is the RSA key in the XML form that FromXmlString takes, and it checks both
        /// the file and every device type. The licence is non-null only when LicenseFileValid is in
        /// the status, which may also carry entry flags.
        /// </summary>
        public Tuple<DtmLicenseV1, LicenseParseStatus> Read(string licenseFilePath, string publicKey)
        {
            XElement root;
            try
            {
                // A missing file, a failed signature, bad Base64 or XML that cannot be parsed all
                // end here as the single status LicenseFileInvalid.
                root = XDocument.Parse(ReadSignedContent(licenseFilePath, publicKey)).Root;
            }
            catch (Exception)
            {
                return Result(null, LicenseParseStatus.LicenseFileInvalid);
            }

            // Flags accumulate, so a root missing both Version and SchemaVersion reports both
            // causes in one status.
            var status = (LicenseParseStatus)0;
            if (root.Attribute("Version") == null)
                status |= LicenseParseStatus.LicenseFileInvalid | LicenseParseStatus.LicenseFileInvalidVersionMissing;
            var schemaVersion = root.Attribute("SchemaVersion");
            if (schemaVersion == null)
                status |= LicenseParseStatus.LicenseFileInvalid | LicenseParseStatus.LicenseFileInvalidSchemaVersionMissing;
            else if (!int.TryParse(schemaVersion.Value, out var schema) || schema != SupportedSchemaVersion)
                status |= LicenseParseStatus.LicenseFileInvalid | LicenseParseStatus.LicenseFileInvalidSchemaVersionNotSupported;
            // A header problem returns before the body is read, so no partial licence comes back.
            if (status != 0)
                return Result(null, status);

            try
            {
                // Version is known to be present here, but casting its text to int throws
                // FormatException when it is not a number, and the catch below turns that into
                // LicenseFileInvalid.
                var license = new DtmLicenseV1
                {
                    Version = (int)root.Attribute("Version"),
                    Published = (DateTime)root.Attribute("Published")
                };

                var manufacturers = new List<Manufacturers>();
                foreach (var group in root.Elements("Manufacturers"))
                {
                    // A manufacturer counts only with a positive ManufacturerId and a non-empty
                    // Name. A missing id casts to null, and null > 0 is false, so that entry is
                    // dropped as well.
                    var valid = group.Elements("Manufacturer")
                        .Where(m => (int?)m.Attribute("ManufacturerId") > 0 && !string.IsNullOrEmpty((string)m.Attribute("Name")))
                        .Select(m => new Manufacturer { ManufacturerId = (int)m.Attribute("ManufacturerId"), Name = (string)m.Attribute("Name") })
                        .ToList();
                    // Comparing the counts detects dropped entries: 3 Manufacturer elements with 2
                    // valid ones set LicenseFileContainsInvalidManufacturer, and the group is
                    // still kept with the 2.
                    if (valid.Count != group.Elements("Manufacturer").Count())
                        status |= LicenseParseStatus.LicenseFileContainsInvalidManufacturer;
                    // A group without a Protocol attribute gets protocol 0.
                    manufacturers.Add(new Manufacturers { Protocol = (int?)group.Attribute("Protocol") ?? 0, Manufacturer = valid });
                }
                license.Manufacturers = manufacturers;

                var deviceTypes = new List<RegisteredDeviceType>();
                // Device types are collected from every RegisteredDeviceTypes container, in
                // document order.
                foreach (var element in root.Elements("RegisteredDeviceTypes").Elements("RegisteredDeviceType"))
                {
                    var deviceType = ReadDeviceType(element);
                    // An unreadable or wrongly signed device type is only flagged and left out,
                    // and reading goes on with the next one.
                    if (deviceType == null)
                        status |= LicenseParseStatus.LicenseFileContainsInvalidDeviceType;
                    else if (!IsSigned(deviceType, publicKey))
                        status |= LicenseParseStatus.LicenseFileContainsDeviceTypesWithInvalidSignature;
                    else
                        deviceTypes.Add(deviceType);
                }
                license.RegisteredDeviceTypes = deviceTypes;

                // LicenseFileValid is combined with any entry flags, so callers must test for the
                // flag rather than compare for equality.
                return Result(license, status | LicenseParseStatus.LicenseFileValid);
            }
            catch (FormatException)
            {
                return Result(null, LicenseParseStatus.LicenseFileInvalid);
            }
        }

        private static Tuple<DtmLicenseV1, LicenseParseStatus> Result(DtmLicenseV1 license, LicenseParseStatus status)
        {
            return new Tuple<DtmLicenseV1, LicenseParseStatus>(license, status);
        }

        /// <summary>
        /// Null when a required attribute is missing or malformed.
        /// </summary>
        private static RegisteredDeviceType ReadDeviceType(XElement element)
        {
            // A missing int or DateTime attribute makes its cast throw ArgumentNullException, and
            // malformed text throws FormatException; both yield null. NotMaintained is optional
            // and falls back to default(DateTime).
            try
            {
                var deviceType = new RegisteredDeviceType
                {
                    ManufacturerId = (int)element.Attribute("ManufacturerId"),
                    DeviceTypeId = (int)element.Attribute("DeviceTypeId"),
                    DeviceTypeName = (string)element.Attribute("DeviceTypeName"),
                    Protocol = (int)element.Attribute("Protocol"),
                    Classification = (string)element.Attribute("Classification"),
                    Published = (DateTime)element.Attribute("Published"),
                    Signature = (string)element.Attribute("Signature"),
                    NotMaintained = (DateTime?)element.Attribute("NotMaintained") ?? default(DateTime)
                };
                // DeviceTypeName and Signature cast to null when they are missing instead of
                // throwing, so they are checked here.
                return string.IsNullOrEmpty(deviceType.DeviceTypeName) || string.IsNullOrEmpty(deviceType.Signature) ? null : deviceType;
            }
            catch (Exception e) when (e is ArgumentNullException || e is FormatException)
            {
                return null;
            }
        }

        private static bool IsSigned(RegisteredDeviceType deviceType, string publicKey)
        {
            // For example, ManufacturerId 26, DeviceTypeId 10 and Protocol 1 give "0000001A000A1":
            // X8 and X4 pad to 8 and 4 upper-case hex digits, and D writes the protocol in
            // decimal.
            var signedText = string.Format(CultureInfo.InvariantCulture, "{0:X8}{1:X4}{2:D}",
                deviceType.ManufacturerId, deviceType.DeviceTypeId, deviceType.Protocol);
            try
            {
                // A Signature that is not valid Base64 counts as unsigned instead of failing the
                // whole file.
                return Verify(Encoding.UTF8.GetBytes(signedText), Convert.FromBase64String(deviceType.Signature), publicKey);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// The licence XML after its signature is checked; throws when the file is malformed or the signature fails.
        /// </summary>
        private static string ReadSignedContent(string licenseFilePath, string publicKey)
        {
            // The first line is the signature, and ReadToEnd keeps everything after it, line
            // breaks included. The signature covers those exact UTF-8 bytes of the Base64 text,
            // not the decoded XML.
            using (var reader = new StringReader(File.ReadAllText(licenseFilePath)))
            {
                var signature = reader.ReadLine();
                var content = reader.ReadToEnd();
                if (string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(content)
                    || !Verify(Encoding.UTF8.GetBytes(content), Convert.FromBase64String(signature), publicKey))
                    throw new InvalidDataException("The license data is invalid.");
                // A leading byte-order mark in the decoded XML is stripped before it reaches
                // XDocument.Parse.
                return Encoding.UTF8.GetString(Convert.FromBase64String(content)).TrimStart('\uFEFF');
            }
        }

        private static bool Verify(byte[] data, byte[] signature, string publicKey)
        {
            // A new provider is loaded with the key on each call. VerifyHash checks the signature
            // against the SHA-512 digest identified by its OID and returns false on a mismatch.
            using (var rsa = new RSACryptoServiceProvider())
            using (var sha512 = new SHA512Managed())
            {
                rsa.FromXmlString(publicKey);
                return rsa.VerifyHash(sha512.ComputeHash(data), CryptoConfig.MapNameToOID("SHA512"), signature);
            }
        }
    }
}
