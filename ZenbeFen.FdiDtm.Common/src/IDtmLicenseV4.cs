/*
 * Holds DTM license data as plain strings; every setter is protected and nothing here assigns
 * them, so only a derived class can fill them in.
 */
namespace ZenbeFen.FdiDtm.Common
{
    public class IDtmLicenseV4
    {
        public string DtmVendor { get; protected set; }
        public string DtmName { get; protected set; }
        public string DtmId { get; protected set; }
        public string DtmHeaderSettings { get; protected set; }
        public string SupportedLanguages { get; protected set; }
        public string EddGuidVersion { get; protected set; }
        public string LicensePublicKey { get; protected set; }
        public string HostApplication { get; protected set; }
    }
}
