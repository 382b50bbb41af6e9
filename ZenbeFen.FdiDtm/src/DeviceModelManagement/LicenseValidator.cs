/*
 * Decides whether a device type may be used, from its database record and the product's license
 * settings. Full validation first tests the host application, which grants Licensed outright when
 * it is "any". Otherwise the shared private TryValidate grants Wildcard for exactly one assigned
 * wildcard, or verifies an RSA signature over a string built from the record's codes and protocol.
 * The id-based methods catch and log failures and report false, and the wildcard checks skip the
 * host application test.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.DeviceModelManagement.Extensions;
using ZenbeFen.FdiDtm.ManagerData;
using ZenbeFen.FdiDtm.ManagerData.Queries;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
    internal sealed class LicenseValidator : ILicenseValidator
    {
        /// <summary>
        /// Matched ordinally and case-sensitively, so "Any" does not grant a license.
        /// </summary>
        private const string HostApplicationAny = "any";

        private readonly IDbEngine _DbEngine;
        private readonly IDbLogger _Logger;
        private readonly string _LicensePublicKey;
        private readonly string _HostApplication;

        public LicenseValidator(
            [Inject]
            IDbEngine dbEngine,
            [Inject]
            IDbLogger logger,
            [Inject]
            ProductSettings productSettings)
        {
            _DbEngine = dbEngine;
            _Logger = logger;
            // The settings object must implement IDtmLicenseV4 or this cast throws; the key and
            // host application are read once, at construction.
            _LicensePublicKey = ((IDtmLicenseV4)productSettings).LicensePublicKey;
            _HostApplication = ((IDtmLicenseV4)productSettings).HostApplication;
        }

        public bool TryValidate(DbDeviceType deviceType, out LicenseType licenseType)
        {
            licenseType = CheckHostApplication(_HostApplication);
            if (licenseType == LicenseType.Licensed)
            {
                return true;
            }

            return TryValidate(deviceType, out licenseType, false);
        }

        public bool TryValidate(EddGuid deviceType, out DbDeviceType dbDeviceType, out LicenseType licenseType)
        {
            try
            {
                // Failures from the lookup and from validation, including building the license
                // string, are all caught below.
                dbDeviceType = _DbEngine.GetDeviceType((Guid)deviceType);

                licenseType = CheckHostApplication(_HostApplication);
                if (licenseType == LicenseType.Licensed)
                {
                    return true;
                }

                return TryValidate(dbDeviceType, out licenseType);
            }
            catch (Exception ex)
            {
                _Logger.LogError(this, ex, "The {0} device type license validation failed.", deviceType);
            }

            // Reset on every failure, so a record that loaded before a later step threw still
            // comes back as null.
            licenseType = LicenseType.NotLicensed;
            dbDeviceType = null;

            return false;
        }

        public bool IsWildcardLicensed(DbDeviceType deviceType)
        {
            LicenseType licenseType;
            // Wildcard-only mode skips both the signature and the host application, so only a
            // single assigned wildcard returns true.
            return TryValidate(deviceType, out licenseType, true);
        }

        public bool IsWildcardLicensed(EddGuid deviceType)
        {
            try
            {
                var dbDeviceType = _DbEngine.GetDeviceType((Guid)deviceType);

                return IsWildcardLicensed(dbDeviceType);
            }
            catch (Exception ex)
            {
                _Logger.LogError(this, ex, "The {0} device type license validation failed.", deviceType);
            }

            return false;
        }

        private static LicenseType CheckHostApplication(string hostApplication)
        {
            if (hostApplication == HostApplicationAny)
            {
                return LicenseType.Licensed;
            }

            return LicenseType.NotLicensed;
        }

        private bool TryValidate(DbDeviceType deviceType, out LicenseType licenseType, bool checkWildcardOnly)
        {
            licenseType = LicenseType.NotLicensed;

            // An assigned wildcard takes priority, so a record with both is never
            // signature-checked; a count other than one leaves NotLicensed and logs a warning.
            if (deviceType.LicenseWildcardAssigned != null)
            {
                if (deviceType.LicenseWildcardCount == 1)
                {
                    licenseType = LicenseType.Wildcard;
                }
                else
                {
                    _Logger.LogWarning(this, "The {0} {1} device type license validation failed due to unexpected wildcard licenses count.",
                        deviceType.ManufacturerName, deviceType.DeviceTypeName);
                }
            }
            else if (deviceType.LicenseSignature != null && !checkWildcardOnly)
            {
                // Built outside the try, so an exception here is not logged as a warning and
                // reaches the caller.
                var deviceTypeLicenseInfo = GetDeviceTypeLicenseInformation(deviceType);

                try
                {
                    if (VerifyDeviceTypeSignature(
                        deviceTypeLicenseInfo, deviceType.LicenseSignature, _LicensePublicKey))
                    {
                        licenseType = deviceType.NotMaintained != null ? LicenseType.LicensedNotMaintained : LicenseType.Licensed;
                    }
                }
                catch (Exception ex)
                {
                    // A malformed key or signature, such as bad Base64, ends here with the result
                    // still NotLicensed.
                    _Logger.LogWarning(
                        this, ex, "The {0} {1} device type license validation failed.", 
                        deviceType.ManufacturerName, deviceType.DeviceTypeName);
                }
            }

            return licenseType.IsLicensed();
        }

        private bool VerifyDeviceTypeSignature(string deviceTypeLicenseInfo, string signature, string key)
        {
            var verified = false;
            // The 1024-bit size is superseded by the key that FromXmlString loads.
            using (var csp = new RSACryptoServiceProvider(1024))
            {
                csp.FromXmlString(key);
                var signatureBytes = Convert.FromBase64String(signature);
                var sha512 = new SHA512Managed();
                // The signature must cover the SHA-512 hash of the string's UTF-8 bytes; a
                // mismatch returns false.
                var hash = sha512.ComputeHash(Encoding.UTF8.GetBytes(deviceTypeLicenseInfo));

                if (csp.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA512"), signatureBytes))
                {
                    verified = true;
                }
            }
            return verified;
        }

        private static string GetDeviceTypeLicenseInformation(DbDeviceType deviceType)
        {
            // Example: manufacturer code 0x1A, device type code 0x2B and protocol value 3 give
            // "0000001A002B3", padded to eight and four uppercase hex digits, with the protocol in
            // decimal.
            return string.Format(CultureInfo.InvariantCulture, "{0:X8}{1:X4}{2:D}",
                deviceType.ManufacturerCode, deviceType.DeviceTypeCode,
                ((int)deviceType.ProtocolName.ToCommunicationProtocol()));
        }
    }
}
