/*
 * Builds a button for a plugin view model that shows the plugin's icon next to its trimmed label
 * and runs LaunchUipCommand when clicked. The label, visibility and enabled state follow the view
 * model through bindings. The icon, height and command are read once here and do not update
 * afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.ContentViews
{
    internal class PluginView : System.Windows.Controls.Button
    {
        public PluginView(IPluginViewModel viewModel )
        {
            DataContext = viewModel;
            // The style is looked up by the Button type, so this subclass gets the same resource
            // style as plain buttons.
            SetResourceReference( StyleProperty, typeof(System.Windows.Controls.Button) );
            System.Windows.Controls.Grid contentGrid = new System.Windows.Controls.Grid()
                               { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
            
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition(){Width = GridLength.Auto});
            // The icon column sizes to the image, and the label column takes the remaining width,
            // so the text is trimmed when the button is narrow.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1,GridUnitType.Star) });

            Image image = new Image()
                          {
                              VerticalAlignment = System.Windows.VerticalAlignment.Center,
                              HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                              Width = 16, Height = 16,
                              Source = viewModel.PluginIcon,
                              Margin = new System.Windows.Thickness(0,0,4,0)
                          };
            
            TextBlock textBlock = new TextBlock()
                                  {
                                      VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                      HorizontalAlignment= System.Windows.HorizontalAlignment.Left,
                                      TextTrimming = System.Windows.TextTrimming.CharacterEllipsis,
                                  };
            // This is a path binding against the DataContext, so label changes on the view model
            // update the text.
            textBlock.SetBinding(TextBlock.TextProperty, nameof(ViewModelBase.Label));
            System.Windows.Controls.Grid.SetColumn(textBlock,1);

            contentGrid.Children.Add(image);
            contentGrid.Children.Add(textBlock);
            
            Content = contentGrid;

            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            Height = viewModel.LayoutSettings.HeightUnit;
            Padding = new System.Windows.Thickness(4,2,4,2);
            Command = viewModel.LaunchUipCommand;
            // Both path bindings resolve against the view model set as DataContext above.
            SetBinding(VisibilityProperty,nameof(IPluginViewModel.Visibility));
            SetBinding(IsEnabledProperty, nameof(IPluginViewModel.IsEnabled));

            // The tooltip's content is the whole view model, and it is shown even while the button
            // is disabled.
            Controls.CustomToolTip customToolTip = new Controls.CustomToolTip();
            customToolTip.SetBinding(ContentProperty, new Binding() { Source = viewModel });
            ToolTipService.SetToolTip(this, customToolTip);
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
            
        }
    }
}
