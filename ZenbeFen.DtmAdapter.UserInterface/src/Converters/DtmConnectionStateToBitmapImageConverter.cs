/*
 * Turns a bound DTM connection state into a frozen bitmap image for XAML by mapping the state to a
 * resource URI and loading that URI into an image.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.Converters
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using ZenbeFen.DtmAdapter.Managers.CommunicationManagement;
    using ZenbeFen.DtmAdapter.UserInterface.Converters.Extensions;
    using ZenbeFen.DtmAdapter.UserInterface.Resources.Extensions;
    using ZenbeFen.FdiDtm.UserInterface.Converters;


    /// <summary>
    /// Represents a converter of a DTM connection state to an bitmap image.
    /// </summary>
    [ValueConversion(typeof(DtmConnectionState), typeof(BitmapImage))]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Exposed to XAML.")]
    public sealed class DtmConnectionStateToBitmapImageConverter : ValueConverter<DtmConnectionStateToBitmapImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Casting to a nullable state lets a null binding value pass on to ToUri, while a
            // non-null value of another type throws InvalidCastException at the cast.
            return ((DtmConnectionState?)value).ToUri().ToBitmapImage();
        }
    }
}
