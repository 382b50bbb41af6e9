/*
 * Holds the header texts used to label identity values, such as the manufacturer or device type,
 * in ident check details.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    internal abstract class IdentCheckDetailsConstants
    {
        public abstract class Headers
        {
            public const string ManufacturerId = "Manufacturer ID";
            public const string DeviceTypeId = "Device Type ID";
            public const string HardwareRevision = "Hardware Revision";
        }
    }
}
