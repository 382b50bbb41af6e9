using Fdi.DeviceModelServices.Managed;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace ZenbeFen.FdiDtm
{
    /// <summary>The device model services' data transfers as operations of a communication manager.</summary>
    internal static class DeviceModelServicesExtensions
    {
        /// <summary>Reads the device's parameters into the offline data set; progress and messages go to <paramref name="dialog"/>.</summary>
        public static ManualDtmOperation<UploadResult> StartUpload(this IDeviceModelServices dms, CommunicationManager communicationManager, IUpDownloadDialog dialog)
            => communicationManager.StartDmsTransfer<UploadResult>(dms.StartUpload, dialog);

        /// <summary>Writes the offline data set's parameters to the device; progress and messages go to <paramref name="dialog"/>.</summary>
        public static ManualDtmOperation<DownloadResult> StartDownload(this IDeviceModelServices dms, CommunicationManager communicationManager, IUpDownloadDialog dialog)
            => communicationManager.StartDmsTransfer<DownloadResult>(dms.StartDownload, dialog);
    }
}
