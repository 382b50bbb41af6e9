/*
 * Maps a license type to a WPF Visibility, so an element is shown only when the license type
 * reports itself as not maintained and is collapsed otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Extensions;

namespace ZenbeFen.FdiDtm.UserInterface.Converters
{
    /// <summary>
    /// Converts the LicenseType to NotMaintained visibility.
    /// </summary>
    [ValueConversion(typeof(LicenseType), typeof(Visibility))]
    public sealed class LicenseTypeToNotMaintainedVisibilityConverter : ValueConverter<LicenseTypeToNotMaintainedVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a LicenseType, because any other type makes this cast throw.
            var licenseType = (LicenseType)value;

            return licenseType.IsNotMaintained() ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
