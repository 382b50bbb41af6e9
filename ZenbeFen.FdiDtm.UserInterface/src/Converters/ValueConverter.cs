using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZenbeFen.FdiDtm.UserInterface.Converters
{
    /// <summary>
    /// Base of the value converters; as a markup extension XAML uses one shared instance per converter type
    /// (<c>{conv:SomeConverter}</c>). Converting back is not supported.
    /// </summary>
    public abstract class ValueConverter<T> : MarkupExtension, IValueConverter
        where T : ValueConverter<T>, new()
    {
        private static T _Instance;

        public override object ProvideValue(IServiceProvider serviceProvider) => _Instance ?? (_Instance = new T());

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
