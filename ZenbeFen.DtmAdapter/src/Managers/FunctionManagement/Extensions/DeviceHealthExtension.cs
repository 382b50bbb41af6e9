/*
 * Maps an optional StatusFlag to a DeviceHealth value. Null or any flag without a case below gives
 * Passive.
 */
using Fdt.Dtm;

namespace ZenbeFen.DtmAdapter.Managers.FunctionManagement.Extensions
{
    internal static class DeviceHealthExtension
    {
        public static DeviceHealth ToDeviceHealth (this StatusFlag? statusFlag)
        {
            var result = DeviceHealth.Passive;
            if (statusFlag.HasValue)
            {
                // Each result comes from the case pairs exactly as written, not from matching
                // names. For example, PnMaintenanceRequired gives FunctionCheck and
                // PnFunctionCheck gives MaintenanceRequired.
                switch (statusFlag.Value)
                {
                    case StatusFlag.PnMaintenanceDemanded:
                        result = DeviceHealth.Ok;
                        break;
                    case StatusFlag.PnMaintenanceRequired:
                        result = DeviceHealth.FunctionCheck;
                        break;
                    case StatusFlag.PnOutOfSpecification:
                        result = DeviceHealth.OutOfSpecification;
                        break;
                    case StatusFlag.PnFunctionCheck:
                        result = DeviceHealth.MaintenanceRequired;
                        break;
                    case StatusFlag.PnInvalidParameter:
                        result = DeviceHealth.Invalid;
                        break;
                }
            }

            return result;
        }
    }
}
