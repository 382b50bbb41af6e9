using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// [API v3]  Provides methods to access license information.
    /// </summary>
    public class IDtmLicenseV4
    {
        /// <summary>
        /// The product vendor.
        /// </summary>
        public string DtmVendor { get; protected set; }

        /// <summary>
        /// The product name.
        /// </summary>
        public string DtmName { get; protected set; }

        /// <summary>
        /// The product ID.
        /// </summary>
        public string DtmId { get; protected set; }

        /// <summary>
        /// Should the DTM provide a header?
        /// </summary>
        public string DtmHeaderSettings { get; protected set; }
        
        /// <summary>
        /// Supported languages are comma-separated.
        /// </summary>
        public string SupportedLanguages { get; protected set; }
        
        /// <summary>
        /// If not empty defines the mentioned EDD guid version. If empty (default) all DD are allowed, even new ones.
        /// </summary>
        public string EddGuidVersion { get; protected set; }

        /// <summary>
        /// Optional public key is inserted to place it in the EDD folder.
        /// </summary>
        public string LicensePublicKey { get; protected set; }

        /// <summary>
        /// The host application is informational.
        /// </summary>
        public string HostApplication { get; protected set; }
    }
}
