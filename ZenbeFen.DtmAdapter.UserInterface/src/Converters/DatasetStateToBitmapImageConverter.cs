/*
 * Turns a bound dataset state into a frozen bitmap image for XAML bindings by mapping the state to
 * a resource URI and loading that URI into an image.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Converters
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
    using ZenbeFen.DtmAdapter.UserInterface.Converters.Extensions;
    using ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions;
    using ZenbeFen.FdiDtm.UserInterface.Converters;


    /// <summary>
    /// Represents a converter of a dataset state to an bitmap image.
    /// </summary>
    [ValueConversion(typeof(DatasetState), typeof(BitmapImage))]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Exposed to XAML.")]
    public sealed class DatasetStateToBitmapImageConverter : ValueConverter<DatasetStateToBitmapImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The nullable cast lets a null binding value pass on to ToUri without throwing here,
            // while a non-null value of any other type makes the cast throw InvalidCastException.
            return ((DatasetState?)value).ToUri().ToBitmapImage();
        }
    }
}
