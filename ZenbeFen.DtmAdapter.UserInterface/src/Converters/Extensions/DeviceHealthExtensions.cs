/*
 * Maps each device health value to a status icon in the NAMUR image folder and resolves it to a
 * resource URI. A value that no case names returns null instead of throwing, unlike the text
 * converter, so a binding simply shows no icon.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Converters.Extensions
{
    using System;

    using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
    using ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions;

    internal static class DeviceHealthExtensions
    {
        public static Uri ToUri(this DeviceHealth deviceHealth)
        {
            string resourceName;

            switch (deviceHealth)
            {
                case DeviceHealth.DiagnosticPassive:
                    resourceName = "Device_diagnosis_passiv.gif";
                    break;

                case DeviceHealth.DeviceFailure:
                    resourceName = "Device_failure.gif";
                    break;

                case DeviceHealth.DeviceUnderTest:
                    resourceName = "Device_under_test.gif";
                    break;

                case DeviceHealth.DeviceMaintenanceRequired:
                    resourceName = "Device_maintenance_required.gif";
                    break;

                case DeviceHealth.DeviceOk:
                    resourceName = "Device_ok.gif";
                    break;

                case DeviceHealth.DeviceOutOfSpecification:
                    resourceName = "Device_off_specification.gif";
                    break;

                // A numeric value without a named member ends here and yields no image.
                default:
                    return null;
            }

            // The folder prefix is added once after the switch, so each case names only its file.
            // Example: DeviceOk becomes "NAMUR/Device_ok.gif" before it is passed to
            // ToResourceUri.
            resourceName = "NAMUR/" + resourceName;
            return GuiResourceExtensions.ToResourceUri(resourceName);
        }
    }
}
