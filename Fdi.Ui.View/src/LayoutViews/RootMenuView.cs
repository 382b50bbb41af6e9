using System;
using System.Windows.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// The device's root menu as a tree: one RootMenuItemView per item of the root menu, filled on
    /// each layout update of the root menu view model. Selecting an item opens it (the item tells its
    /// view model).
    /// </summary>
    internal sealed class RootMenuView : TreeView, IDisposable
    {
        private readonly MenuViewItems _items;

        public RootMenuView(IRootMenuViewModel viewModel)
        {
            SetResourceReference(StyleProperty, typeof(TreeView));
            _items = new MenuViewItems(this, viewModel, renderedItems => new RootMenuUpdateHandler(this, viewModel, renderedItems).Execute());
        }

        public void Dispose()
        {
            _items.Dispose();
        }
    }
}
