/*
 * Filter choices for the device type list. A search item matches by substring; the protocol,
 * manufacturer and classification items match text exactly; and three items match licence flags.
 * The three flag items reject a null row.
 */
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Filters
{
    /// <summary>
    /// Device types whose names, classification or codes (decimal or hex) contain the search text.
    /// </summary>
    internal class DeviceTypeSearchFilterItem : FilterItem<DeviceTypeViewModel>
    {
        public DeviceTypeSearchFilterItem(string searchText) : base(searchText) { }

        /// <summary>
        /// The match is case-insensitive in the current culture and looks anywhere in the whole
        /// TextPresentation string.
        /// </summary>
        public override bool TryAccept(DeviceTypeViewModel item) => Contains(item?.TextPresentation, Text);
    }

    internal class DeviceTypeProtocolFilterItem : FilterItem<DeviceTypeViewModel>
    {
        /// <summary>
        /// The label is the sample device type's protocol, and rows match when their Protocol
        /// equals it with an ordinal, case-sensitive comparison.
        /// </summary>
        public DeviceTypeProtocolFilterItem(DeviceTypeViewModel deviceType) : base(deviceType.Protocol) { }

        public override bool TryAccept(DeviceTypeViewModel item) => item?.Protocol == Text;
    }

    internal class ManufacturerFilterItem : FilterItem<DeviceTypeViewModel>
    {
        public ManufacturerFilterItem(DeviceTypeViewModel deviceType) : base(deviceType.ManufacturerName) { }

        public override bool TryAccept(DeviceTypeViewModel item) => item?.ManufacturerName == Text;
    }

    internal class ClassificationFilterItem : FilterItem<DeviceTypeViewModel>
    {
        public ClassificationFilterItem(DeviceTypeViewModel deviceType) : base(deviceType.Classification) { }

        public override bool TryAccept(DeviceTypeViewModel item) => item?.Classification == Text;
    }

    internal class LicensedFilterItem : FilterItem<DeviceTypeViewModel>
    {
        /// <summary>
        /// The text is only the label; matching uses IsLicenseUsed alone.
        /// </summary>
        public LicensedFilterItem(string text) : base(text) { }

        public override bool TryAccept(DeviceTypeViewModel item) => item != null && item.IsLicenseUsed;
    }

    internal class NotLicensedFilterItem : FilterItem<DeviceTypeViewModel>
    {
        public NotLicensedFilterItem(string text) : base(text) { }

        public override bool TryAccept(DeviceTypeViewModel item) => item != null && !item.IsLicenseUsed;
    }

    internal class WildcardFilterItem : FilterItem<DeviceTypeViewModel>
    {
        public WildcardFilterItem(string text) : base(text) { }

        public override bool TryAccept(DeviceTypeViewModel item) => item != null && item.IsWildcardUsed;
    }
}
