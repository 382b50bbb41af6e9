/*
 * Builds a command button for an action view model. The view model becomes the DataContext, and
 * its icon and label sit side by side in a two-column grid. Its command, visibility, enabled state
 * and tooltip are wired to the same view model. All wiring happens once in the constructor;
 * afterwards only the Label, Visibility and IsEnabled bindings and the tooltip's binding follow
 * changes.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using Fdi.Ui.ViewModel;
using Fdi.Ui.View.Controls;

namespace Fdi.Ui.View.ContentViews
{
    internal class ActionButtonView : Button
    {
        public ActionButtonView(IActionViewModel viewModel)
        {
            DataContext = viewModel;
            // Takes the style keyed by the Button type, which an implicit Button style would not
            // otherwise give this subclass; a resource reference keeps following resource changes.
            SetResourceReference(StyleProperty, typeof(Button));
            System.Windows.Controls.Grid button = new System.Windows.Controls.Grid() { HorizontalAlignment = HorizontalAlignment.Left };
            // The Auto column fits the 16×16 icon and the Star column gets the remaining width,
            // where the label is trimmed with an ellipsis when it does not fit.
            button.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            button.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });


            System.Windows.Controls.Image image = new System.Windows.Controls.Image()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 16,
                Height = 16,
                Source = viewModel.ActionIcon,
                Margin = new Thickness(0, 0, 4, 0)
            };                       
           
            TextBlock textBlock = new TextBlock() 
            { 
                 VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                TextTrimming = TextTrimming.CharacterEllipsis 
            };
            textBlock.SetBinding(TextBlock.TextProperty, "Label");
            System.Windows.Controls.Grid.SetColumn(textBlock, 1);

            button.Children.Add(image);
            button.Children.Add(textBlock);

            Content = button;

            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            Height = viewModel.LayoutSettings.HeightUnit;
            Padding = new Thickness(4,2,4,2);

            Command = viewModel.ExecuteActionCommand;

            // Only in the equal-column-width layout does the button get a minimum width.
            if(viewModel.LayoutSettings.LayoutType == LayoutType.COLUMNWIDTH_EQUAL)
            {
                MinWidth = 80;
            }

            SetBinding(VisibilityProperty, "Visibility");
            SetBinding(IsEnabledProperty, "IsEnabled");

            CustomToolTip toolTip = new CustomToolTip();
            // A Binding with a Source and no Path yields the source itself, so the tooltip's
            // content is the whole view model.
            toolTip.SetBinding(ContentProperty, new Binding { Source = viewModel });
            ToolTipService.SetToolTip(this, toolTip);

            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
    }
}
