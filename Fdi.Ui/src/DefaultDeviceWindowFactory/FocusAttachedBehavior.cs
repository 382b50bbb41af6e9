/*
 * Provides an attached IsFocused flag that moves keyboard focus to a Button when the flag becomes
 * true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    internal static class FocusAttachedBehavior
    {
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached(
            "IsFocused", typeof(bool), typeof(FocusAttachedBehavior),
            new PropertyMetadata(false, (o, args) =>
            {
                var element = o as Button;
                if (element == null)
                {
                    return;
                }

                // Only a change to true acts. Setting false, or setting the flag on anything other
                // than a Button, does nothing. Because the callback fires only on value changes,
                // setting true again does not refocus.
                if ((args.NewValue as bool?) == true)
                {
                    element.Focus();
                }
            }));

        public static void SetIsFocused(DependencyObject element, bool value)
        {
            element.SetValue(IsFocusedProperty, value);
        }

        public static bool GetIsFocused(DependencyObject element)
        {
            return (bool)element.GetValue(IsFocusedProperty);
        }
    }
}
