/*
 * Localizes strings through the application-wide localizer. Code calls the L extension, and XAML
 * uses the Localizer markup extension, which localizes its Default value.
 */
using ZenbeFen.DtmManager.Environment.Modularity;
using System;
using System.Windows;
using System.Windows.Markup;

namespace ZenbeFen.DtmManager.Environment.Localization
{
    public static class LocalizationHelper
    {
        public static String L(this String inputString)
        {
            // With no localizer installed, the text is returned untranslated instead of failing.
            if (ApplicationContext.Instance.Localizer == null)
                return inputString;

            return ApplicationContext.Instance.Localizer.Localize(inputString);
        }
    }

    [ContentProperty("Parameters")]
    public class Localizer : MarkupExtension
    {
        public Localizer()
        { }

        public Localizer(Object defaultValue)
        {
            Default = defaultValue;
        }

        public Object Default { get; set; }

        /// <summary>
        /// Attached Key property with an empty-string default; ProvideValue here does not read it.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.RegisterAttached("Key", typeof(string), typeof(Localizer), new UIPropertyMetadata(String.Empty));

        public static string GetKey(DependencyObject obj)
        {
            return (string)obj.GetValue(KeyProperty);
        }

        public static void SetKey(DependencyObject obj, string value)
        {
            obj.SetValue(KeyProperty, value);
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target == null) throw new InvalidOperationException("IProvideValueTarget service is unavailable");
            // Default must be a string or null; any other type makes the cast throw.
            return ((String)Default).L();
        }
    }
}
