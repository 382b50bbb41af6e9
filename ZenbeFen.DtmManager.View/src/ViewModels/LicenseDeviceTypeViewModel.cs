/*
 * Wraps one licensed device type for display, reading manufacturer, device type, classification
 * and protocol names straight from the wrapped object. The license state is set once from the
 * object's used flag and can later change with notification. TextPresentation is built once, in
 * the constructor.
 */
using System;
using System.Text;
using ZenbeFen.DtmManager.Environment;
using ZenbeFen.DtmManager.Environment.CommonExtensions;
using ZenbeFen.DtmManager.Environment.Mvvm;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using JetBrains.Annotations;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    public class LicenseDeviceTypeViewModel : BaseViewModel
    {
        #region Properties

        private LicenseEntryState _LicenseEntryState;

        public LicenseDeviceTypeObject LicenseDeviceType { get; }

        public string ManufacturerName => LicenseDeviceType.LicenseManufacturer.ManufacturerName;

        public string DeviceTypeName => LicenseDeviceType.DeviceTypeName;

        public string Classification => LicenseDeviceType.DeviceClassification;

        public string Protocol => LicenseDeviceType.LicenseManufacturer.Protocol.ProtocolName;

        /// <summary>
        /// The device type code formatted by ToHexX4, then the classification, inside square
        /// brackets.
        /// </summary>
        public string AdvancedClassification =>
            $"[{LicenseDeviceType.DeviceTypeCode.ToHexX4()}, {LicenseDeviceType.DeviceClassification}]";

        public LicenseEntryState LicenseEntryState
        {
            get => _LicenseEntryState;
            set => SetProperty(ref _LicenseEntryState, value);
        }

        [NotNull]
        public string TextPresentation { get; private set; }

        #endregion

        #region Constructors

        public LicenseDeviceTypeViewModel([NotNull] LicenseDeviceTypeObject licenseDeviceType)
        {
            // Null is rejected up front because every property reads through LicenseDeviceType.
            if (licenseDeviceType == null)
                throw new ArgumentNullException(nameof(licenseDeviceType));

            LicenseDeviceType = licenseDeviceType;

            LicenseEntryState = licenseDeviceType.IsItUsed ? LicenseEntryState.Used : LicenseEntryState.NotUsed;
            // Joins the names and classification with spaces, then adds both codes in decimal and
            // in hex, where {0} is the manufacturer code and {1} the device type code; codes 26
            // and 3 give "26 3 0x1A 0x3". Built once, so later changes to the wrapped object are
            // not reflected.
            TextPresentation =
                new StringBuilder()
                    .Append(ManufacturerName)
                    .Append(' ')
                    .Append(DeviceTypeName)
                    .Append(' ')
                    .Append(LicenseDeviceType.DeviceClassification)
                    .Append(' ')
                    .AppendFormat("{0:D} {1:D} 0x{0:X} 0x{1:X}",
                        LicenseDeviceType.LicenseManufacturer.ManufacturerCode,
                        LicenseDeviceType.DeviceTypeCode)
                    .ToString();
        }

        #endregion
    }
}
