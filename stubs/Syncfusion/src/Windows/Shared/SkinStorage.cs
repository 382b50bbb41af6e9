// Stands in for Syncfusion.Windows.Shared.SkinStorage (Syncfusion WPF themes; commercial, not served on NuGet): the
// attached VisualStyle name that 035's GaugeView sets on a gauge ("Metro"). The stand-in keeps the name; it loads
// no theme.
using System.Windows;

namespace Syncfusion.Windows.Shared
{
    public static class SkinStorage
    {
        public static readonly DependencyProperty VisualStyleProperty =
            DependencyProperty.RegisterAttached("VisualStyle", typeof(string), typeof(SkinStorage), new PropertyMetadata("Default"));

        public static void SetVisualStyle(DependencyObject obj, string value)
        {
            obj.SetValue(VisualStyleProperty, value);
        }
    }
}
