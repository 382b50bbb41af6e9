/*
 * Turns a bound device health value into a frozen bitmap image for XAML by mapping the value to a
 * resource URI and then loading that URI into an image.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Converters
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
    using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
    using ZenbeFen.DtmAdapter.UserInterface.Converters.Extensions;
    using ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions;
    using ZenbeFen.FdiDtm.UserInterface.Converters;


    /// <summary>
    /// Represents a converter of a device health to an bitmap image.
    /// </summary>
    [ValueConversion(typeof(DatasetState), typeof(BitmapImage))]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Exposed to XAML.")]
    public sealed class DeviceHealthToBitmapImageConverter : ValueConverter<DeviceHealthToBitmapImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast is to the non-nullable DeviceHealth, so the value must be a boxed
            // DeviceHealth, and a null or any other type makes the unboxing cast throw.
            return ((DeviceHealth)value).ToUri().ToBitmapImage();
        }
    }
}
