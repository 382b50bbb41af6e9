/*
 * Checks that a package's registration certificate matches its catalog and devices, adding one
 * CriticalConflict to Result at the first failed check and then stopping. A certificate must be
 * present. When its status is CertificateExists, its package id and version must equal the
 * catalog's, one registered device type must name the package's manufacturer and one of its device
 * names, and that type needs registrations. All comparisons are invariant-culture and
 * case-insensitive.
 */
using System.Linq;
using ZenbeFen.DtmManager.Environment;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Infrastructure.Validators
{
    public class RegistrationCertificateValidator : BaseValidator<PackageInfo>
    {
        public RegistrationCertificateValidator(PackageInfo item) : base(item) { }

        public override void Validate()
        {
            if (Item.CertificateStatus == CertificateStatus.MissingCertificate ||
                Item.RegistrationCert == null)
            {
                Result.Add(new CriticalConflict("Registration certificate missing"));
                return;
            }
            // Any other status that passed the presence check gets no further checks and no
            // conflict.
            if (Item.CertificateStatus == CertificateStatus.CertificateExists)
            {
                if (!Item.RegistrationCert.PackageId.EqualsInvariantCultureIgnoreCase(Item.Catalog.PackageId))
                {
                    Result.Add(new CriticalConflict("Registration certificate missing"));
                    return;
                }

                if (!Item.RegistrationCert.Version.EqualsInvariantCultureIgnoreCase(Item.Catalog.Version))
                {
                    Result.Add(new CriticalConflict("Registration certificate missing"));
                    return;
                }
                RegDeviceType regDeviceType = null;
                foreach (var rdt in Item.RegistrationCert.RegDeviceTypes)
                {
                    // The first device type that matches both the manufacturer and a device name
                    // is used; later candidates are ignored.
                    if (rdt.Manufacturer.EqualsInvariantCultureIgnoreCase(Item.ManufacturerName) &&
                        Item.Devices.Any(
                            d =>
                                d.Name.EqualsInvariantCultureIgnoreCase(rdt.DeviceModel)))
                    {
                        regDeviceType = rdt;
                        break;
                    }
                }
                if(regDeviceType == null)
                {
                    Result.Add(new CriticalConflict("Registration certificate missing"));
                    return;
                }
                // A type with no registrations is reported as a signature problem, not as a
                // missing certificate.
                if (regDeviceType.Registrations.Count == 0)
                {
                    Result.Add(new CriticalConflict("Registration certificate has invalid signature"));
                    return;
                }
                if (regDeviceType.Registrations.Any(r => r.RegistrationData.Value.Any()))
                {
                    Result.Add(new CriticalConflict("Registration certificate has invalid signature"));
                }
            }
        }
    }

    internal static class InvariantStringExtensions
    {
        /// <summary>
        /// string.Compare does not throw on null: two nulls compare equal, and null against a
        /// string is a mismatch.
        /// </summary>
        public static bool EqualsInvariantCultureIgnoreCase(this string stringA, string stringB)
        {
            return string.Compare(stringA, stringB, System.StringComparison.InvariantCultureIgnoreCase) == 0;
        }
    }
}
