using System;
using System.Windows.Controls;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// A menu shown inside a layout: a menu bar with one InLayoutMenuItemView per item of the menu,
    /// filled on each layout update of the in-layout menu view model.
    /// </summary>
    internal sealed class InLayoutMenuView : Menu, IDisposable
    {
        private readonly MenuViewItems _items;

        public InLayoutMenuView(IInLayoutMenuViewModel viewModel)
        {
            SetResourceReference(StyleProperty, typeof(Menu));
            _items = new MenuViewItems(this, viewModel, renderedItems => new InLayoutMenuUpdateHandler(this, viewModel, renderedItems).Execute());
            SetBinding(IsEnabledProperty, nameof(ILayoutViewModelBase.IsEnabled));
        }

        public void Dispose()
        {
            _items.Dispose();
        }
    }
}
