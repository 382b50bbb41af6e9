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
    }
}
