using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZenbeFen.DtmManager.View.Filters
{
    /// <summary>
    /// The filter pane: search text, the "all" switch and the groups of filter items with their check boxes.
    /// </summary>
    internal abstract partial class FilterView : UserControl
    {
        protected FilterView()
        {
            InitializeComponent();
        }

        protected abstract void SelectAll(object sender, RoutedEventArgs e);

        protected static void SetAllFilterItems<T>(IEnumerable<FilterItemGroup<T>> groups, bool isSelected)
        {
            foreach (var item in groups.SelectMany(g => g.Items))
                item.IsSelected = isSelected;
        }
    }
}
