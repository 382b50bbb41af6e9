using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.LayoutViews
{
    /// <summary>
    /// Brings the views of a container (panel, tab, menu, table row) from the prior layout update to
    /// the new layout: items of the new layout are paired with the prior items that show the same
    /// node, and UpdateLayout then walks both lists in step. A prior item that is reused stays where
    /// it is or is moved; one that is no longer in the layout is removed and disposed; an item
    /// without a prior view is rendered at its place. The subclasses place and remove the views.
    /// </summary>
    internal abstract class LayoutUpdateHandlerBase
    {
        /// <summary>
        /// A view placed by a layout update, kept for the next update of the same container.
        /// </summary>
        internal sealed class RenderedItem
        {
            public RenderedItem(LayoutItemToRender layoutItem)
            {
                NodePath = layoutItem.NodePath;
                RenderedAsType = layoutItem.ResolvedType;
                ViewModel = layoutItem.ViewModel;
                View = layoutItem.View;
            }

            public string NodePath { get; }

            public MenuStyleT? RenderedAsType { get; }

            public IViewModelBase ViewModel { get; }

            public UIElement View { get; }
        }

        /// <summary>False for an item the container does not show (the view model's rules).</summary>
        protected abstract bool IsLayoutItemValid(object newLayoutItem);

        /// <summary>The next item in the new order, null after the last.</summary>
        protected abstract LayoutItemToRender GetNextLayoutItemToRender();

        /// <summary>The next item of the prior update in its order, null after the last.</summary>
        protected abstract RenderedItem GetNextItemRenderedInPriorLayoutUpdates();

        /// <summary>Places the view of a new item at indexOfNextLayoutItem and advances the index past it.</summary>
        protected abstract void RenderItem(LayoutItemToRender currentLayoutItem, ref int indexOfNextLayoutItem);

        /// <summary>
        /// Takes the view of a prior item out of the container; disposeViewModelAndView is false for an
        /// item that is placed again later in this update.
        /// </summary>
        protected abstract void RemoveItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, bool disposeViewModelAndView);

        /// <summary>Keeps (or puts back) a reused prior view at indexOfNextLayoutItem and advances the index past it.</summary>
        protected abstract void AdjustItemRenderedInPriorLayoutUpdate(RenderedItem currentRenderedItem, ref int indexOfNextLayoutItem);

        /// <summary>
        /// Pairs each valid item of the new layout with the first unused prior item of the same node
        /// path. Items without a node path (breaks, separators) are never paired.
        /// </summary>
        protected List<LayoutUpdateItem> MatchNewLayoutItemsAndRenderedItems(MenuT newLayout, IEnumerable<RenderedItem> itemsRenderedInPriorLayoutUpdates)
        {
            var result = new List<LayoutUpdateItem>();
            var unmatched = itemsRenderedInPriorLayoutUpdates?.ToList() ?? new List<RenderedItem>();

            if (newLayout?.ItemList == null)
            {
                return result;
            }

            foreach (var newLayoutItem in newLayout.ItemList)
            {
                if (newLayoutItem == null || !IsLayoutItemValid(newLayoutItem))
                {
                    continue;
                }

                RenderedItem match = null;
                var nodePath = NodePathOfLayoutItem(newLayoutItem);
                if (!string.IsNullOrEmpty(nodePath))
                {
                    match = unmatched.FirstOrDefault(item => item.NodePath == nodePath);
                    if (match != null)
                    {
                        unmatched.Remove(match);
                    }
                }

                result.Add(new LayoutUpdateItem(newLayoutItem, match));
            }

            return result;
        }

        /// <summary>
        /// Walks the new items and the prior items in step. Prior items passed over before the one an
        /// item reuses are removed: disposed when nothing reuses them, kept when a later item does (it
        /// is put back at its new place). Prior items left at the end are removed and disposed.
        /// </summary>
        protected void UpdateLayout()
        {
            var indexOfNextLayoutItem = 0;
            var layoutItems = new List<LayoutItemToRender>();
            // Prior items that an item not yet placed reuses: taken out without disposing when passed.
            var reusedLater = new HashSet<RenderedItem>();
            LayoutItemToRender layoutItem;
            while ((layoutItem = GetNextLayoutItemToRender()) != null)
            {
                layoutItems.Add(layoutItem);
                if (layoutItem.MatchingRenderedItem != null)
                {
                    reusedLater.Add(layoutItem.MatchingRenderedItem);
                }
            }

            var passed = new HashSet<RenderedItem>();
            var renderedItem = GetNextItemRenderedInPriorLayoutUpdates();
            foreach (var currentLayoutItem in layoutItems)
            {
                var matchingRenderedItem = currentLayoutItem.MatchingRenderedItem;
                if (matchingRenderedItem == null)
                {
                    RenderItem(currentLayoutItem, ref indexOfNextLayoutItem);
                    continue;
                }

                reusedLater.Remove(matchingRenderedItem);
                if (!passed.Contains(matchingRenderedItem))
                {
                    // The reused item is still ahead: the prior items before it are taken out.
                    while (renderedItem != null && renderedItem != matchingRenderedItem)
                    {
                        RemoveItemRenderedInPriorLayoutUpdate(renderedItem, !reusedLater.Contains(renderedItem));
                        passed.Add(renderedItem);
                        renderedItem = GetNextItemRenderedInPriorLayoutUpdates();
                    }

                    if (renderedItem != null)
                    {
                        // Kept in place; the next prior item is fetched only after it.
                        passed.Add(renderedItem);
                        AdjustItemRenderedInPriorLayoutUpdate(renderedItem, ref indexOfNextLayoutItem);
                        renderedItem = GetNextItemRenderedInPriorLayoutUpdates();
                        continue;
                    }
                }

                // Reused out of its prior order: taken out when passed, put back here.
                AdjustItemRenderedInPriorLayoutUpdate(matchingRenderedItem, ref indexOfNextLayoutItem);
            }

            while (renderedItem != null)
            {
                RemoveItemRenderedInPriorLayoutUpdate(renderedItem, true);
                renderedItem = GetNextItemRenderedInPriorLayoutUpdates();
            }
        }

        /// <summary>
        /// The node path that identifies a layout item across updates: the node path of a menu,
        /// menu reference, image or sizeable element, the name of an action, the identifier of a
        /// plug-in, the text of a text item; null for breaks and separators.
        /// </summary>
        protected static string NodePathOfLayoutItem(object layoutItem)
        {
            switch (layoutItem)
            {
                case MenuT menu:
                    return menu.NodePath;
                case MenuReferenceT menuReference:
                    return menuReference.NodePath;
                case ImageT image:
                    return image.NodePath;
                case UiElementSizeableT uiElementSizeable:
                    return uiElementSizeable.NodePath;
                case ActionT action:
                    return action.Name;
                case PluginT plugin:
                    return plugin.Identifier;
                case string text:
                    return text;
                default:
                    return null;
            }
        }
    }
}
