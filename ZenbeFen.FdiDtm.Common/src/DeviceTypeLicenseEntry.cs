namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// Represents an entry for a device type. For example:
    /// All Profinet devices of manufacturer 0x2A:
    ///   {Profinet, 0x2A}
    /// All HART-IP devices of manufacturer 0x2A:
    ///   {HART, 0x2A}
    /// or a specific device type
    ///   {HART, 0x2A, 0x1234}
    /// </summary>
    public readonly struct DeviceTypeLicenseEntry
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="protocol">Communication protocol.</param>
        /// <param name="manufacturerCode">(Optional) manufacturer code.</param>
        /// <param name="deviceTypeCode">(Optional) device type code</param>
        public DeviceTypeLicenseEntry(CommunicationProtocol protocol, int? manufacturerCode = null, int? deviceTypeCode = null)
        {
            Protocol = protocol;
            ManufacturerCode = manufacturerCode;
            DeviceTypeCode = deviceTypeCode;
        }


        /// <summary>
        /// determines whether the given <see cref="EddGuid"/> is licensed.
        /// </summary>
        /// <param name="deviceType">The device type.</param>
        /// <returns><c>true</c> if the device type is licensed; otherwise, <c>false</c>.</returns>
        public bool Match(EddGuid deviceType)
        {
            // A protocol mismatch always rejects, whatever codes are set.
            if (deviceType.Protocol != Protocol)
            {
                return false;
            }

            // An entry with neither code licenses every device of that protocol.
            if (!ManufacturerCode.HasValue && !DeviceTypeCode.HasValue)
            {
                return true;
            }

            // Nullable comparison: an entry with only a device type code and no manufacturer code
            // never matches, since null differs from any device's manufacturer.
            if (deviceType.Manufacturer != ManufacturerCode)
            {
                return false;
            }

            // A manufacturer-only entry licenses all device types of that manufacturer; otherwise
            // the device type code must match as well.
            if (!DeviceTypeCode.HasValue)
            {
                return true;
            }

            if (deviceType.DeviceType != DeviceTypeCode)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the communication protocol.
        /// </summary>
        public CommunicationProtocol Protocol { get; }

        /// <summary>
        /// Gets the (optional) manufacturer code.
        /// </summary>
        public int? ManufacturerCode { get; }

        /// <summary>
        /// Gets the (optional) device type code.
        /// </summary>
        public int? DeviceTypeCode { get; }

    }
}
