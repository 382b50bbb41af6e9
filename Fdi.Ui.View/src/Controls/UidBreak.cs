/*
 * Marker element with no content that the layout panel reads to start a new column or row; its
 * Type defaults to ColumnBreak.
 */
using System.Windows;

namespace Fdi.Ui.View.Controls
{
    public class UidBreak : UIElement
    {
        public BreakType Type
        {
            get { return (BreakType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type",
        typeof(BreakType), typeof(UidBreak), new PropertyMetadata(BreakType.ColumnBreak));
    }
}
