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
    /// Represents a converter of a UI function data source to a bitmap image.
    /// </summary>
    [ValueConversion(typeof(UiFunctionDataSource), typeof(BitmapImage))]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Exposed to XAML.")]
    public sealed class UiFunctionDataSourceToBitmapImageConverter : MultiValueConverter<UiFunctionDataSourceToBitmapImageConverter>
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="values">
        /// The values.
        /// </param>
        /// <param name="targetType">
        /// The target type.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first bound value is used, and any non-matching type, null included, gives
            // no image rather than an exception.
            if (!(values[0] is UiFunctionDataSource))
            {
                return null;
            }

            // An empty values array makes the index above throw IndexOutOfRangeException before
            // the type check is reached.
            return ((UiFunctionDataSource)values[0]).ToUri().ToBitmapImage();
        }
    }
}
