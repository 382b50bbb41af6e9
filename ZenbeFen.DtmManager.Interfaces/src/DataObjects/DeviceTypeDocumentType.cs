/*
 * Four document kinds for a device type, valued 0 to 3 in order.
 */
namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
    public enum DeviceTypeDocumentType
    {
        DeviceImage,
        DeviceIcon,
        Image,
        Icon
    }
}
