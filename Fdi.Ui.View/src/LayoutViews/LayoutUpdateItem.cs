using Fdi.Ui.DataModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// An item of the new layout paired with the item of the prior update that shows the same node
    /// (null when there is none). RenderableType is the menu style the matching item was rendered
    /// as, the style a reused view keeps.
    /// </summary>
    internal sealed class LayoutUpdateItem
    {
        public LayoutUpdateItem(object newLayoutItem, LayoutUpdateHandlerBase.RenderedItem matchingRenderedItem)
        {
            NewLayoutItem = newLayoutItem;
            MatchingRenderedItem = matchingRenderedItem;
        }

        public object NewLayoutItem { get; }

        public LayoutUpdateHandlerBase.RenderedItem MatchingRenderedItem { get; }

        public MenuStyleT? RenderableType => MatchingRenderedItem?.RenderedAsType;
    }
}
