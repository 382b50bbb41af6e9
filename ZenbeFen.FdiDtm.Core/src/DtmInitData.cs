/*
 * Builds init data from custom settings by reading their DtmInitData JSON into this contract,
 * where the "dtmLanguage" key fills DtmLanguage. The settings object itself is then attached to
 * the result.
 */
namespace ZenbeFen.FdiDtm.Core
{
    using System.Runtime.Serialization;
    using ZenbeFen.FdiDtm.Core.Extensions;
    using Fdt.Dtm.CommonComponent.Contract;

    [DataContract]
    public class DtmInitData
    {
        [DataMember(Name = "dtmLanguage")]
        public string DtmLanguage { get; set; }
        /// <summary>
        /// This is not a data member, so JSON never fills it and Parse sets it afterwards.
        /// </summary>
        public IDtmCustomSettings DtmCustomSettings { get; set; }

        public static DtmInitData Parse(IDtmCustomSettings dtmCustomSettings)
        {
            // Null settings or a blank string yield an empty instance that still carries the given
            // settings, which may be null.
            if (string.IsNullOrWhiteSpace(dtmCustomSettings?.DtmInitData))
            {
                return new DtmInitData() { DtmCustomSettings = dtmCustomSettings };
            }
            DtmInitData dtmInitData = dtmCustomSettings.DtmInitData.DeserializeJsonToDataContract<DtmInitData>();
            dtmInitData.DtmCustomSettings = dtmCustomSettings;
            return dtmInitData;
        }
    }
}
