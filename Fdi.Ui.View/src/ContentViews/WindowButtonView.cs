/*
 * Builds a button that shows a window button view model's trimmed label and runs OpenWindowCommand
 * when clicked. The label and visibility are bound, while the height and command are read once
 * here. A custom tooltip shows the whole view model, even while the button is disabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.ContentViews
{
    class WindowButtonView : System.Windows.Controls.Button
    {
        public WindowButtonView(IWindowButtonViewModel viewModel)
        {
            // Uses the Button resource style, so this subclass matches styles keyed by Button.
            SetResourceReference(StyleProperty, typeof(System.Windows.Controls.Button));

            // CreateSpecificCulture turns a neutral culture name into a specific one, for example
            // "de" into "de-DE", before it becomes the button's language.
            var language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CreateSpecificCulture(viewModel.CurrentCulture.Name).Name);
            
            SetValue( LanguageProperty, language );

            DataContext = viewModel;

            TextBlock textBlock = new TextBlock()
                                  {
                                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                    TextTrimming = System.Windows.TextTrimming.CharacterEllipsis
                                  };
            textBlock.SetBinding(TextBlock.TextProperty, nameof(ViewModelBase.Label));
            Content = textBlock;

            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            Height = viewModel.LayoutSettings.HeightUnit;
            Padding = new System.Windows.Thickness(4,2,4,2);
            Command = viewModel.OpenWindowCommand;
            SetBinding(VisibilityProperty,nameof(IWindowButtonViewModel.Visibility));

            Controls.CustomToolTip customToolTip = new Controls.CustomToolTip();
            customToolTip.SetBinding(ContentProperty, new Binding() { Source = viewModel });
            ToolTipService.SetToolTip(this, customToolTip);
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
            
        }
    }
}
