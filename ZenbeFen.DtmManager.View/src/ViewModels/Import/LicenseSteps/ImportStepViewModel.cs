/*
 * Summarizes what a chosen license file would import. Setting License recomputes three counts.
 * Each count setter also raises a change for its caption text, which is built from a localized
 * label and the number in brackets. Counts include only entries whose protocol id is defined in
 * CommunicationProtocol, and all three stay zero unless the license's PreImportStatus is Newer.
 */
using System;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Localization;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.View.ViewModels.Import.LicenseSteps
{
    internal class ImportStepViewModel : BaseStepViewModel
    {
        private int _DeviceType;

        private int _ManufactorersCount;

        private int _Protocols;

        private LicenseFileDetails _License;

        public override int OrderHint => 2;

        public int ManufactorersCount
        {
            get
            {
                int manufactorersCount = _ManufactorersCount;
                return manufactorersCount;
            }
            set
            {
                SetProperty(ref _ManufactorersCount, value, "ManufactorersCount");
                // The caption is computed from the count, so it needs its own notification to
                // refresh.
                OnPropertyChanged(() => ManufactorersCountText);
            }
        }

        public int DeviceTypesCount
        {
            get
            {
                int deviceType = _DeviceType;
                return deviceType;
            }
            set
            {
                SetProperty(ref _DeviceType, value, "DeviceTypesCount");
                OnPropertyChanged(() => DeviceTypesCountText);
            }
        }

        public int ProtocolsCount
        {
            get
            {
                int protocols = _Protocols;
                return protocols;
            }
            set
            {
                SetProperty(ref _Protocols, value, "ProtocolsCount");
                OnPropertyChanged(() => ProtocolsCountText);
            }
        }

        public string ManufactorersCountText => $"{LocalizationHelper.L("Device Manufacturers")} [{ManufactorersCount}]";

        public string DeviceTypesCountText => $"{LocalizationHelper.L("Device Types")} [{DeviceTypesCount}]";

        public string ProtocolsCountText => $"{LocalizationHelper.L("Protocols")} [{ProtocolsCount}]";

        public LicenseFileDetails License
        {
            get
            {
                LicenseFileDetails license = _License;
                return license;
            }
            set
            {
                SetProperty(ref _License, value, "License");
                // Runs with the stored value, so every assignment, even of the same object,
                // recomputes the counts.
                UpdateDetails(_License);
            }
        }

        public ImportStepViewModel(ILoggerFacade loggerFacade, IEventAggregator eventAggregator)
            : base(loggerFacade, eventAggregator)
        {
            Text = LocalizationHelper.L("Import");
        }

        private void UpdateDetails(LicenseFileDetails license)
        {
            // Example with Newer status, where protocol id 1 is defined and 99 is not: entries {1:
            // [A, B]}, {1: [C]} and {99: [D]} give 3 manufacturers (A, B, C). Repeated names
            // across entries are not merged.
            ManufactorersCount = ((license.PreImportStatus == LicensePreImportStatus.Newer) ? license.LicenseV1.Manufacturers.Where((Manufacturers m) => IsKnownProtocol(m.Protocol)).SelectMany((Manufacturers x) => x.Manufacturer).Count() : 0);
            // Device types are filtered by their own Protocol, independent of the manufacturer
            // list.
            DeviceTypesCount = ((license.PreImportStatus == LicensePreImportStatus.Newer) ? license.LicenseV1.RegisteredDeviceTypes.Count(delegate (RegisteredDeviceType dt)
            {
                return IsKnownProtocol(dt.Protocol);
            }) : 0);
            // Entries are grouped by protocol id and only known ids count. In the example above,
            // groups 1 and 99 form and the result is 1.
            ProtocolsCount = ((license.PreImportStatus == LicensePreImportStatus.Newer) ? license.LicenseV1.Manufacturers.GroupBy((Manufacturers x) => x.Protocol).Count(delegate (IGrouping<int, Manufacturers> p)
            {
                return IsKnownProtocol(p.Key);
            }) : 0);
        }

        private bool IsKnownProtocol(int protocolId)
        {
            // True only when the id matches a defined CommunicationProtocol member; other ids are
            // dropped from all three counts.
            if (Enum.IsDefined(typeof(CommunicationProtocol), (byte)protocolId))
            {
                return true;
            }

            return false;
        }
    }
}
