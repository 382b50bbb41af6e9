/*
 * Tree view for tables whose item containers are TableItemView rows, plus a toggle button type
 * with its own default style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fdi.Ui.View.LayoutViews.Table
{
    public class TableViewToggleButton : ToggleButton
    {
        static TableViewToggleButton()
        {
            // Makes style lookup use the theme entry keyed by this button type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TableViewToggleButton), new FrameworkPropertyMetadata(typeof(TableViewToggleButton)));
        }
    }

    public class TreeListView : TreeView
    {
        GridViewColumnCollection _columns;

        static TreeListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }

        /// <summary>
        /// Any item that is not already a TableItemView is wrapped in a new empty TableItemView.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TableItemView();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // TableItemView items added directly serve as their own containers.
            return (item is TableItemView);
        }

        public GridViewColumnCollection Columns
        {
            get
            {
                // Created on first read and then kept for the life of the control.
                if (_columns == null)
                    _columns = new GridViewColumnCollection();
                return _columns;
            }
        }
    }
}
