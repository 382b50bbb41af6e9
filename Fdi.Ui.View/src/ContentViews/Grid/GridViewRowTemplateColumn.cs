using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui.View.ContentViews.Grid
{
    /// <summary>
    /// Template column which displays the item of a <see cref="GridViewRow"/> at its column index.
    /// </summary>
    internal class GridViewRowTemplateColumn : DataGridTemplateColumn
    {
        /// <summary>
        /// columnIndex selects which GridViewRow item this column shows, and it must match the
        /// index used in AddItem.
        /// </summary>
        public GridViewRowTemplateColumn(int columnIndex)
        {
            _columnIndex = columnIndex;
        }

        protected override FrameworkElement GenerateElement (DataGridCell cell, object dataItem)
        {
            // A null element leaves the cell empty for rows that are not GridViewRow or that have
            // no item at this index.
            if (!(dataItem is GridViewRow currentRow) || cell == null)
                return null;

            var item = currentRow[_columnIndex];
            if( item == null )
                return null;

            // The cell's DataContext is set to the item so that templates and bindings resolve
            // against the item rather than the whole row.
            cell.DataContext = item;

            return base.GenerateElement(cell, item);
        }

        /// <summary>
        /// For the current column, which column is this within the row been generated?
        /// </summary>
        private readonly int _columnIndex;
    }
}
