using System.Collections.Generic;
using ZenbeFen.DtmManager.View.Filters;
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Events
{
    /// <summary>
    /// Payload of DisplayContentModeChanged: the list the main window shows.
    /// </summary>
    public class DisplayContentModeChangedArg
    {
        public DisplayContentType ContentType { get; set; }
    }

    /// <summary>
    /// Payload of FilterPackagesChanged: the groups a device type must pass.
    /// </summary>
    internal class FilterPackagesChangedArg
    {
        public FilterPackagesChangedArg(IEnumerable<FilterItemGroup<DeviceTypeViewModel>> filters)
        {
            Filters = filters;
        }

        public IEnumerable<FilterItemGroup<DeviceTypeViewModel>> Filters { get; }
    }

    /// <summary>
    /// Payload of FilterLicensesChanged: the groups a licensed device type must pass.
    /// </summary>
    internal class FilterLicensesChangedArg
    {
        public FilterLicensesChangedArg(IEnumerable<FilterItemGroup<LicenseDeviceTypeViewModel>> filters)
        {
            Filters = filters;
        }

        public IEnumerable<FilterItemGroup<LicenseDeviceTypeViewModel>> Filters { get; }
    }
}
