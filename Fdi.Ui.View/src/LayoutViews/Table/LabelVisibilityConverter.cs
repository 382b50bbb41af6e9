using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews.Table
{
    /// <summary>
    /// Used in Labelview on MultiBinding. 
    /// It Controls behaviuor of label visibility inside TableItemView
    /// Take care that IEnumerable of IBitEnumerationItemViewModel Bit Enumerations is wrapped into a list.
    /// if NumberOfBits property has value and index element in Bit Enumeration Count is 1,
    /// element will be visualized no matter what is flag visibility.  
    /// </summary>
    internal class LabelVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Values: [0] header visibility, [1] the bit enumeration items source. Missing or mistyped
        /// values fall back to Visible so the label is not lost.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // We do not like to see empty bindings.
            if (values == null || !values.Any())
            {
                return Visibility.Visible;
            }

            if (!(values[0] is Visibility headerVisibility) || values.Count() < 2)
            {
                return Visibility.Visible;
            }

            // A single bit enumeration item always shows its label, whatever the header visibility
            // says.
            if (values[1] is System.Collections.Generic.IEnumerable<IBitEnumerationItemViewModel> bitEnumItemsSource &&
                bitEnumItemsSource.Count() == 1)
            {
                return Visibility.Visible;
            }
            return headerVisibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
