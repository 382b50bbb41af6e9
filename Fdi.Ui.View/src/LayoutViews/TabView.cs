using System;
using System.Windows;
using System.Windows.Controls;
using Fdi.Ui.View.Controls;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// The tab control that holds consecutive pages of a layout (each a PageView). It takes a whole
    /// row of its panel.
    /// </summary>
    internal sealed class TabView : TabControl, ITabView, IIntegratedUidLayout
    {
        public TabView(UidLayoutSettings layoutSettings)
        {
            SetResourceReference(StyleProperty, typeof(TabControl));
        }

        public int Count => Items.Count;

        public UIElement this[int index] => (UIElement)Items[index];

        public int IndexOf(UIElement element)
        {
            return Items.IndexOf(element);
        }

        public void Insert(int index, UIElement element)
        {
            Items.Insert(index, element);
            // The first page placed is the one shown.
            if (SelectedIndex < 0)
            {
                SelectedIndex = 0;
            }
        }

        public void Remove(UIElement element)
        {
            Items.Remove(element);
        }

        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
        }

        public bool Contains(object containItem)
        {
            return Items.Contains(containItem);
        }

        bool IIntegratedUidLayout.SpanRow => true;

        int? IIntegratedUidLayout.ColumnCount => null;

        event EventHandler IIntegratedUidLayout.ColumnCountChanged
        {
            add { }
            remove { }
        }

        public bool IsControlRendered { get; set; }
    }
}
