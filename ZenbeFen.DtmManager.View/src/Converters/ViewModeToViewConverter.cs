using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenbeFen.DtmManager.View.Converters
{
    /// <summary>
    /// Shows a view model through its view (ViewResolver's naming rule), the view taken from the container
    /// (TypeResolver, set by the CompositionRoot).
    /// </summary>
    public class ViewModeToViewConverter : IValueConverter
    {
        public static Func<Type, object> TypeResolver { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ViewResolver(TypeResolver).GetView(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
