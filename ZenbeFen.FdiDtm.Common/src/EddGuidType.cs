namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// Defines the type of an EDD GUID.
    /// </summary>
    public enum EddGuidType
    {
        /// <summary>
        /// The EDD file defines a device type.
        /// </summary>
        DeviceType,

        /// <summary>
        /// The EDD file defines a dataset format.
        /// </summary>
        DatasetFormat,

        /// <summary>
        /// The EDD file defines a technology specific device type (the iDtm catalog's device type GUID).
        /// Same value as <see cref="DeviceType"/>: the older iDtm wrote DeviceType at the same place, and
        /// the iDtm and the DtmManager must build the same GUID for one device type in one catalog.
        /// </summary>
        TechnologySpecific = DeviceType,

        /// <summary>
        /// The device type GUID the DtmManager stores; same value as <see cref="TechnologySpecific"/>.
        /// </summary>
        CommonDataType = DeviceType,
    }
}
