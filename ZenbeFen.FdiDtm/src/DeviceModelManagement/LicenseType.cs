// ReSharper disable once CheckNamespace
namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Serialized by member name; the extensions treat every member except NotLicensed as licensed.
    /// </summary>
    [DataContract]
    public enum LicenseType
    {
        [EnumMember]
        Licensed,
        [EnumMember]
        LicensedNotMaintained,
        [EnumMember]
        Wildcard,
        [EnumMember]
        NotLicensed
    }
}
