/*
 * Reads licence files and imports them: the LicenseFileDetails that ExtractLicenseFromFileAsync
 * returns is the input of ImportLicensesAsync. Other calls list licences and manufacturers.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface ILicenseService
    {
        Task<IEnumerable<long>> ImportLicensesAsync(LicenseFileDetails license);

        Task<LicenseFileDetails> ExtractLicenseFromFileAsync(string licensePath);

        IEnumerable<LicenseObject> GetLicenses();

        LicenseObject GetLastImportedLicense();

        IEnumerable<LicenseManufacturerObject> GetLicenseManufacturers();
    }
}
