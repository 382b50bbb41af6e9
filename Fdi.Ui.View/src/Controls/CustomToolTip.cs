using System.Windows;
using System.Windows.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.Controls
{
    /// <summary>
    /// The tool tip of the layout views. Its content is a view model (or a text): it shows the
    /// label in bold with the help text below it, and stays closed when there is nothing to show.
    /// </summary>
    public class CustomToolTip : ToolTip
    {
        public CustomToolTip()
        {
            // An implicit ToolTip style is keyed by the ToolTip type and would not reach this
            // subclass, so it is referenced explicitly.
            SetResourceReference(StyleProperty, typeof(ToolTip));
            MaxWidth = 700;
        }

        protected override void OnOpened(RoutedEventArgs e)
        {
            Visibility = HasText(Content) ? Visibility.Visible : Visibility.Collapsed;
            base.OnOpened(e);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ContentTemplate = newContent is IViewModelBase ? CreateLabelHelpTemplate() : null;
        }

        private static bool HasText(object content)
        {
            switch (content)
            {
                case string text:
                    return !string.IsNullOrEmpty(text);
                case IViewModelBase viewModel:
                    return !string.IsNullOrEmpty(viewModel.Label) || !string.IsNullOrEmpty(viewModel.Help);
                default:
                    return content != null;
            }
        }

        private static DataTemplate CreateLabelHelpTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));

            var label = new FrameworkElementFactory(typeof(TextBlock));
            label.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(IViewModelBase.Label)));
            label.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            panel.AppendChild(label);

            var help = new FrameworkElementFactory(typeof(TextBlock));
            help.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(IViewModelBase.Help)));
            help.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            panel.AppendChild(help);

            return new DataTemplate { VisualTree = panel };
        }
    }
}
