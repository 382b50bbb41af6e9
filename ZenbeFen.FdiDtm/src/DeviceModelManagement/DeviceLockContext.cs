/*
 * Enumerates the kinds of device work, from stopping communication to sensor status, that identify
 * a lock.
 */
namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
	internal enum DeviceLockContext
	{
		StopCommunication = 0,
		DirectAccess = 1,
		Upload = 2,
		Download = 3,
		DeviceHealth = 4,
		Report = 5,
		SensorStatus = 6
	}
}
