/*
 * Maps a function data source to an icon in the UiFunctionDataSource image folder. Both locked
 * variants share Locked.gif, so the icon does not show whether the dataset or the device is
 * locked. The text converter keeps that difference, and unnamed values return null.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Converters.Extensions
{
    using System;

    using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
    using ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions;

    internal static class DtmDataSourceTypeExtensions
    {
        public static Uri ToUri(this UiFunctionDataSource uiFunctionDataSource)
        {
            string resourceName;

            switch (uiFunctionDataSource)
            {
                case UiFunctionDataSource.Database:
                    resourceName = "Database.gif";
                    break;
                case UiFunctionDataSource.Device:
                    resourceName = "Device.gif";
                    break;
                case UiFunctionDataSource.DatabaseLocked:
                case UiFunctionDataSource.DeviceLocked:
                    resourceName = "Locked.gif";
                    break;
                default:
                    return null;
            }

            // Example: DeviceLocked becomes "UiFunctionDataSource/Locked.gif".
            resourceName = "UiFunctionDataSource/" + resourceName;
            return GuiResourceExtensions.ToResourceUri(resourceName);
        }
    }
}
