// The frame application's part (a stand-in, not a frame): loads the FDT 2 DTM the way a frame does. It creates the
// DTM type (DeviceModelConfiguration) and initializes it with the DTM's root path, then creates a DTM instance
// (DeviceModel) and initializes it with a stand-in component whose parent channel leads to a stand-in HART device.
// Both stop at the DTM's licence check when the data folder holds no signed ProductSettings.idtml, and the program
// shows that refusal (exit code 2).
using System;
using System.IO;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using FrameHost.Frame;
using ZenbeFen.FdiDtm;
using ZenbeFen.FdiDtm.Common;

namespace FrameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The DTM's root path: where a frame finds the DTM (…/FDT/DTMs/<product>); its data folder is
            // <CommonApplicationData>/iDTM-Products/<product>.
            var rootPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FDT", "DTMs", "iDTM-FDI");
            Directory.CreateDirectory(rootPath);
            var logger = new ConsoleLogger();

            Console.WriteLine("DTM type: DeviceModelConfiguration");
            IDtmConfiguration configuration = new DeviceModelConfiguration();
            try
            {
                configuration.Initialize(rootPath, null, logger);
                Console.WriteLine($"  initialized: {configuration.DtmIdentity?.Vendor} {configuration.DtmIdentity?.Name} {configuration.DtmIdentity?.Version}");
                foreach (var offered in configuration.GetDeviceTypes(null))
                {
                    Console.WriteLine($"  device type {offered.Identity.Id}: {offered.Identity.Vendor} {offered.Identity.Name}");
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("  refused: " + Describe(exception));
            }

            Fdt12Frame.Run(rootPath);

            Console.WriteLine("DTM instance: DeviceModel");
            var device = new HartDevice(0x26, 0x10, 1);
            // The device type a frame picks for this device (from the DTM's catalog, or after a scan).
            var deviceType = new EddGuid(device.ManufacturerId, device.DeviceTypeCode, 1, EddGuidType.TechnologySpecific, CommunicationProtocol.HART, 1, 1);
            var component = new FrameComponent(rootPath, (Guid)deviceType, new ParentChannel(device), logger);
            IDeviceModel deviceModel = new DeviceModel();
            try
            {
                deviceModel.Initialize(component, DatasetState.New, null, null);
                Console.WriteLine("  initialized");
                return 0;
            }
            catch (Exception exception)
            {
                Console.WriteLine("  refused: " + Describe(exception));
                return 2;
            }
        }

        /// <summary>The message of the exception and of each inner exception.</summary>
        private static string Describe(Exception exception)
        {
            var text = $"{exception.GetType().Name}: {exception.Message}";
            return exception.InnerException == null ? text : text + " <- " + Describe(exception.InnerException);
        }
    }
}
