using System.Collections.ObjectModel;
using System.Linq;

namespace ZenbeFen.DtmManager.View.Filters
{
    /// <summary>
    /// A named group of filter items (License, Manufacturer, Protocol, ...). An item that filters like one already in
    /// the group is not added again, so a manufacturer of several device types is one choice.
    /// </summary>
    internal class FilterItemGroup<T>
    {
        public FilterItemGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public FilterItemCollection Items { get; } = new FilterItemCollection();

        internal class FilterItemCollection : ObservableCollection<FilterItem<T>>
        {
            protected override void InsertItem(int index, FilterItem<T> item)
            {
                if (this.Any(existing => existing.IsSameFilterAs(item))) return;
                base.InsertItem(index, item);
            }
        }
    }
}
