/*
 * Shows a text view model's label as a left-aligned, wrapping text block styled like other text
 * blocks. The text is copied once rather than bound, so later label changes are not shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.ContentViews
{
    internal sealed class TextView : System.Windows.Controls.TextBlock
    {
        public TextView( ITextViewModel viewModel)
        {
            SetResourceReference( StyleProperty, typeof(System.Windows.Controls.TextBlock) );
           
            DataContext = viewModel;

            TextWrapping = System.Windows.TextWrapping.Wrap;
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            TextAlignment = System.Windows.TextAlignment.Left;
            Margin = new System.Windows.Thickness(0,5,0,5);
            
            Text = viewModel.Label;
        }
    }
}
