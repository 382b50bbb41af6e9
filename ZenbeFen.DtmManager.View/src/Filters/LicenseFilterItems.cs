/*
 * Filter choices for the licence list. Unlike the device type items, they take their text
 * directly. Search is a case-insensitive substring match, manufacturer and protocol match text
 * exactly, and the state item matches on the enum value.
 */
using ZenbeFen.DtmManager.View.ViewModels;

namespace ZenbeFen.DtmManager.View.Filters
{
    /// <summary>
    /// Licensed device types whose names, classification or codes (decimal or hex) contain the search text.
    /// </summary>
    internal class LicenseSearchFilterItem : FilterItem<LicenseDeviceTypeViewModel>
    {
        public LicenseSearchFilterItem(string searchText) : base(searchText) { }

        public override bool TryAccept(LicenseDeviceTypeViewModel item) => Contains(item?.TextPresentation, Text);
    }

    internal class LicenseManufacturerFilterItem : FilterItem<LicenseDeviceTypeViewModel>
    {
        public LicenseManufacturerFilterItem(string manufacturerName) : base(manufacturerName) { }

        public override bool TryAccept(LicenseDeviceTypeViewModel item) => item?.ManufacturerName == Text;
    }

    internal class LicenseDeviceTypeProtocolFilterItem : FilterItem<LicenseDeviceTypeViewModel>
    {
        public LicenseDeviceTypeProtocolFilterItem(string protocol) : base(protocol) { }

        public override bool TryAccept(LicenseDeviceTypeViewModel item) => item?.Protocol == Text;
    }

    /// <summary>
    /// Shown with the state's text, matches on the state itself.
    /// </summary>
    internal class LicenseDeviceTypeStateFilterItem : FilterItem<LicenseDeviceTypeViewModel>
    {
        /// <summary>
        /// Kept apart from Text, so the label shown can differ from the state matched. Because
        /// IsSameFilterAs compares only Text, two state items with the same label count as one
        /// within a group.
        /// </summary>
        private readonly LicenseEntryState _State;

        public LicenseDeviceTypeStateFilterItem(string text, LicenseEntryState state) : base(text)
        {
            _State = state;
        }

        public override bool TryAccept(LicenseDeviceTypeViewModel item) => item != null && item.LicenseEntryState == _State;
    }
}
