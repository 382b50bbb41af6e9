using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZenbeFen.FdiDtm.UserInterface.Converters
{
    /// <summary>
    /// Base of the converters of several bound values; as a markup extension XAML uses one shared instance per
    /// converter type. Converting back is not supported.
    /// </summary>
    public abstract class MultiValueConverter<T> : MarkupExtension, IMultiValueConverter
        where T : MultiValueConverter<T>, new()
    {
        private static T _Instance;

        public override object ProvideValue(IServiceProvider serviceProvider) => _Instance ?? (_Instance = new T());

        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
