/*
 * Turns an enum value into display text for a multi-value binding, where the first bound value is
 * the localizer and the second is the value to show. Convert returns empty text when the value is
 * null. Otherwise it hands the value to LocalizeEnumValue, which tests the runtime type against
 * four known types and calls the matching switch. Each switch maps a member to an English key and
 * passes the key through Loc with the localizer. Values of any other type fall back to ToString,
 * and an unnamed member of a known type throws ArgumentOutOfRangeException.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Converters
{
    #region

    using System;
    using System.Globalization;

    using ZenbeFen.DtmAdapter.Core;
    using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;
    using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
    using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
    using ZenbeFen.FdiDtm.Core;
    using ZenbeFen.FdiDtm.Core.Extensions;
    using ZenbeFen.FdiDtm.UserInterface.Converters;

    #endregion

    internal class EnumToLocalizedTextConverter :
         MultiValueConverter<EnumToLocalizedTextConverter>
    {
        #region Public Methods and Operators

        /// <summary>
        /// Expects at least two values: a shorter array throws IndexOutOfRangeException. The
        /// localizer is read with "as", so a first value of another type is passed on as null.
        /// Example: {localizer, DtmConnectionState.Passive} gives "Standby".Loc(localizer).
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // This check comes before any type test, so a value that is not yet bound shows as
            // empty text rather than reaching value.ToString() below and throwing
            // NullReferenceException.
            if (values[1] == null)
            {
                return string.Empty;
            }

            var localizer = values[0] as ILocalizer;
            var value = values[1];
            return this.LocalizeEnumValue(value, localizer);
        }

        #endregion

        #region

        /// <summary>
        /// Each "is" test matches only a boxed value of that exact type, so at most one branch runs
        /// and the order of the tests does not change the result.
        /// </summary>
        private string LocalizeEnumValue(object value, ILocalizer localizer)
        {
            if (value is DtmConnectionState)
            {
                var connectionState = (DtmConnectionState)value;
                return this.LocalizeEnumValueDtmConnectionState(connectionState, localizer);
            }

            if (value is DeviceHealth)
            {
                var deviceHealth = (DeviceHealth)value;
                return this.LocalizeEnumValueDeviceHealth(deviceHealth, localizer);
            }

            if (value is UiFunctionDataSource)
            {
                var dataSource = (UiFunctionDataSource)value;
                return this.LocalizeEnumValueDataSource(dataSource, localizer);
            }

            if (value is FdtUserLevel)
            {
                var userLevel = (FdtUserLevel)value;
                return this.LocalizeEnumValueUserLevel(userLevel, localizer);
            }

            // Any type outside the four above is shown with its plain ToString text, without
            // localization.
            return value.ToString();
        }

        private string LocalizeEnumValueDtmConnectionState(DtmConnectionState value, ILocalizer alize)
        {
            switch (value)
            {
                // The key differs from the member name here, so Passive is shown as "Standby".
                case DtmConnectionState.Passive:
                    return "Standby".Loc(alize);
                case DtmConnectionState.Connecting:
                    return "Connecting".Loc(alize);
                case DtmConnectionState.Connected:
                    return "Connected".Loc(alize);
                case DtmConnectionState.Disconnecting:
                    return "Disconnecting".Loc(alize);
                case DtmConnectionState.Disconnected:
                    return "Disconnected".Loc(alize);
                case DtmConnectionState.Disturbed:
                    return "Disturbed".Loc(alize);
                default:
                    // Reached only by a numeric value that no member names, for example an integer
                    // cast to the enum.
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        private string LocalizeEnumValueDataSource(UiFunctionDataSource value, ILocalizer alize)
        {
            switch (value)
            {
                case UiFunctionDataSource.Database:
                    return "Dataset".Loc(alize);
                case UiFunctionDataSource.Device:
                    return "Device".Loc(alize);
                case UiFunctionDataSource.DatabaseLocked:
                    return "Dataset Locked".Loc(alize);
                case UiFunctionDataSource.DeviceLocked:
                    return "Device Locked".Loc(alize);
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        private string LocalizeEnumValueDeviceHealth(DeviceHealth value, ILocalizer alize)
        {
            switch (value)
            {
                case DeviceHealth.DeviceOk:
                    return "Ok".Loc(alize);
                // Several keys differ from the member names: DeviceUnderTest reads "Function
                // Check" and DeviceFailure reads "Invalid".
                case DeviceHealth.DeviceUnderTest:
                    return "Function Check".Loc(alize);
                case DeviceHealth.DeviceOutOfSpecification:
                    return "Out of Specification".Loc(alize);
                case DeviceHealth.DeviceMaintenanceRequired:
                    return "Maintenance Required".Loc(alize);
                case DeviceHealth.DeviceFailure:
                    return "Invalid".Loc(alize);
                case DeviceHealth.DiagnosticPassive:
                    return "Passive".Loc(alize);
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        private string LocalizeEnumValueUserLevel(FdtUserLevel value, ILocalizer alize)
        {
            switch (value)
            {
                case FdtUserLevel.Observer:
                    return "Observer".Loc(alize);
                case FdtUserLevel.Operator:
                    return "Operator".Loc(alize);
                case FdtUserLevel.Maintenance:
                    return "Maintenance".Loc(alize);
                case FdtUserLevel.PlanningEngineer:
                    return "Planning Engineer".Loc(alize);
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }

        #endregion
    }
}
