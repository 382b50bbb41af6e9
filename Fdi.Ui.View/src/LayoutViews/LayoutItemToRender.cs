using System.Windows;
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// One entry of a layout update in its new order: the view to place, the view model behind it,
    /// the menu style it is rendered as, and the item of the prior update it reuses (null for a new
    /// view). Breaks carry only their view.
    /// </summary>
    internal sealed class LayoutItemToRender
    {
        public LayoutItemToRender(UIElement view)
            : this(null, null, null, null, view)
        {
        }

        public LayoutItemToRender(string nodePath, MenuStyleT? resolvedType, LayoutUpdateHandlerBase.RenderedItem matchingRenderedItem,
            IViewModelBase viewModel, UIElement view)
        {
            NodePath = nodePath;
            ResolvedType = resolvedType;
            MatchingRenderedItem = matchingRenderedItem;
            ViewModel = viewModel;
            View = view;
        }

        public string NodePath { get; }

        public MenuStyleT? ResolvedType { get; }

        public LayoutUpdateHandlerBase.RenderedItem MatchingRenderedItem { get; }

        public IViewModelBase ViewModel { get; }

        public UIElement View { get; }
    }
}
