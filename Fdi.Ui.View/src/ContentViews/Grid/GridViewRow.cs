using Fdi.Ui.ViewModel;
using System.Collections.Generic;

namespace Fdi.Ui.View.ContentViews.Grid
{
    /// <summary>
    ///     One row of the data grid .
    ///     Has a collection of column viewmodel items which will be displayed on the row
    /// </summary>
    internal sealed class GridViewRow
    {
        /// <summary>
        /// The items for each column of this row
        /// </summary>
        private readonly Dictionary<int, IViewModelBase> _items = new Dictionary<int, IViewModelBase>();

        /// <summary>
        /// A missing column returns null, which GridViewRowTemplateColumn shows as an empty cell.
        /// </summary>
        public IViewModelBase this[int columnIndex] =>
            !_items.ContainsKey(columnIndex) ? null : _items[columnIndex];

        /// <summary>
        /// Only the first item per column is kept, and later ones for the same index are ignored.
        /// </summary>
        public void AddItem( int columnIndex, IViewModelBase item )
        {
            if( _items.ContainsKey( columnIndex ) )
                return;

            _items.Add(columnIndex, item);
        }

        public IVectorViewModel RowHeader { get; set; }
    }
}
