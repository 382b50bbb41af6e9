/*
 * Provides the shared base for layout view models: each instance keeps its device context, layout
 * context, renderer state and parent. It builds a change-state aggregator and a review-attribute
 * aggregator, each given the parent's matching aggregator. Their PropertyChanged events are
 * re-raised as this object's own ChangeState and AggregatedReview notifications. Rendering options
 * and default child styles are looked up in one of two settings tables of the renderer state,
 * chosen by whether the layout context is a method UI. Subclasses supply the current layout, menu
 * reference, access, action flags and node path.
 */
using System.ComponentModel;
using System.Windows;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Layout
{
    internal abstract class LayoutViewModelBase : ViewModelBase, ILayoutViewModelBase
    {
        // Creation and disposing.
        // -----------------------
        protected LayoutViewModelBase(DeviceContext deviceContext, MenuLayoutViewModelBase parentViewModel, UidLayoutContext layoutContext, IUidRendererState rendererState)
            : base(rendererState)
        {
            DeviceContext = deviceContext;
            this._parentViewModel = parentViewModel;
            LayoutContext = layoutContext;
            RendererState = rendererState;

            // With a null parent the aggregator is built with no parent aggregator; otherwise the
            // parent's own aggregator is passed in, so the parent must already be constructed.
            _changeStateAggregator = new ChangeStateAggregator(parentViewModel == null ? null : parentViewModel._changeStateAggregator);
            _changeStateAggregator.PropertyChanged += this.OnChangeStateAggregatorPropertyChanged;
            _reviewAttributeAggregator = new ReviewAttributeAggregator(parentViewModel == null ? null : parentViewModel._reviewAttributeAggregator);
            _reviewAttributeAggregator.PropertyChanged += this.OnReviewAttributeAggregatorPropertyChanged;
        }

        private void OnChangeStateAggregatorPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only the aggregate ChangeState notification is forwarded; any other property change
            // of the aggregator is ignored.
            if (eventArgs.PropertyName == "ChangeState")
                OnPropertyChanged("ChangeState");
        }

        private void OnReviewAttributeAggregatorPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Likewise only AggregatedReview is forwarded from the review-attribute aggregator.
            if (eventArgs.PropertyName == "AggregatedReview")
                OnPropertyChanged("AggregatedReview");
        }

        protected override void Dispose(bool disposing)
        {
            // The _disposed guard makes a second call return at once, so handlers are not removed
            // twice and the aggregators are not disposed twice.
            if (_disposed)
                return;

            _disposed = true;

            // First, unregister from aggregators' events.
            _changeStateAggregator.PropertyChanged -= this.OnChangeStateAggregatorPropertyChanged;
            // Handlers are detached before the aggregators are disposed, so a change raised while
            // an aggregator disposes is no longer forwarded to this view model's listeners.
            _reviewAttributeAggregator.PropertyChanged -= this.OnReviewAttributeAggregatorPropertyChanged;

            // Second, invoke aggregators' dispose.
            DisposeObject(_changeStateAggregator);
            DisposeObject(_reviewAttributeAggregator);

            // The base dispose runs last, after both aggregators are released.
            base.Dispose(disposing);
        }

        // Common references.
        // -------------------
        public UidLayoutContext LayoutContext { get; }
        /// <summary>
        /// Both values are read on demand from the aggregators; their change notifications come
        /// from the forwarding handlers above.
        /// </summary>
        public bool AggregatedReview => _reviewAttributeAggregator.AggregatedReview;
        public ChangeState ChangeState => _changeStateAggregator.AggregatedChangeState;
        /// <summary>
        /// The explicit interface member exposes the parent as ILayoutViewModelBase, while the
        /// public Parent property returns the concrete MenuLayoutViewModelBase.
        /// </summary>
        ILayoutViewModelBase ILayoutViewModelBase.Parent => this._parentViewModel;

        // Visibility.
        // -----------
        public bool IsVisible
        {
            get => _isVisible;

            // Notifications are raised only on a real change, and Visibility is raised too because
            // it is derived from _isVisible.
            protected set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                    OnPropertyChanged("Visibility");
                }
            }
        }

        public Visibility Visibility
        {
            get
            {
                if (_isVisible) return Visibility.Visible;

                // A non-visible item collapses (takes no layout space) only when the layout
                // context is a page and the current layout is neither Collection nor Group;
                // otherwise it is Hidden and keeps its space. Example: a non-visible page whose
                // CurrentLayout.Style is Collection returns Hidden.
                if (LayoutContext != null
                    && LayoutContext.IsPage
                    && CurrentLayout.Style != MenuStyleT.Collection
                    && CurrentLayout.Style != MenuStyleT.Group)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Hidden;
            }
        }

        // Child menu rendering options.
        // -----------------------------
        public RenderingOption GetChildMenuRenderingOption(MenuStyleT parent, MenuStyleT? child)
        {
            // Method UIs read MenusRenderingSettingsInMenuDisplay, everything else
            // MenusRenderingSettings; both tables are indexed by the parent menu style.
            MenuRenderingSettings menuRenderingSettings = LayoutContext.IsMethodUi
                ? RendererState.LayoutSettings.MenusRenderingSettingsInMenuDisplay[parent]
                : RendererState.LayoutSettings.MenusRenderingSettings[parent];

            // A null child style yields RenderingOption.Default without consulting the per-child
            // table.
            return child != null ? menuRenderingSettings.ChildMenuRenderingOptions[(MenuStyleT) child] : RenderingOption.Default;
        }

        public RenderingOption GetContentRenderingOption(MenuStyleT parent, ContentType child)
        {
            MenuRenderingSettings menuRenderingSettings = LayoutContext.IsMethodUi
                ? RendererState.LayoutSettings.MenusRenderingSettingsInMenuDisplay[parent]
                : RendererState.LayoutSettings.MenusRenderingSettings[parent];

            // Unlike the menu variant there is no null case: the content type indexes
            // ChildContentRenderingOptions directly.
            return menuRenderingSettings.ChildContentRenderingOptions[child];
        }

        // Child menu default styles.
        // -------------------------
        public MenuStyleT GetDefaultChildMenuStyle(MenuStyleT menu, bool childHasDataItems)
        {
            MenuRenderingSettings menuRenderingSettings = LayoutContext.IsMethodUi
                ? RendererState.LayoutSettings.MenusRenderingSettingsInMenuDisplay[menu]
                : RendererState.LayoutSettings.MenusRenderingSettings[menu];

            // Example: a child with data items gets DefaultStyleOfChildMenu and one without gets
            // DefaultStyleOfEmptyChildMenu, both from the same settings entry for the given menu
            // style.
            return childHasDataItems ? menuRenderingSettings.DefaultStyleOfChildMenu : menuRenderingSettings.DefaultStyleOfEmptyChildMenu;
        }

        // DD operation support.
        // --------------------
        public bool IsLayoutItemValid(object layoutItem)
        {
            // When AggregatedReview is false every item is accepted; when true only parameters,
            // menus and menu references pass, and a menu or reference whose style is explicitly
            // EditDisplay is rejected.
            if (AggregatedReview)
            {
                if (IsEditDisplay(layoutItem))
                    return false;

                return (layoutItem is ParameterT) || (layoutItem is MenuT) || (layoutItem is MenuReferenceT);
            }

            return true;
        }

        private static bool IsEditDisplay(object layoutItem)
        {
            // Style counts only when StyleSpecified is true, so an EditDisplay value with
            // StyleSpecified false is not treated as an edit display.
            if (layoutItem is MenuReferenceT reference && reference.StyleSpecified && reference.Style == MenuStyleT.EditDisplay)
                return true;

            if (layoutItem is MenuT menu && menu.StyleSpecified && menu.Style == MenuStyleT.EditDisplay)
                return true;

            return false;
        }

        // Active references.
        // ------------------
        public IUidRendererState RendererState { get; }
        public DeviceContext DeviceContext { get; }
        public abstract MenuT CurrentLayout { get; }
        public abstract MenuReferenceT MenuReference { get; }
        public MenuLayoutViewModelBase Parent => _parentViewModel;
        /// <summary>
        /// Children are handed to the change-state aggregator, whose AggregatedChangeState backs
        /// this view model's ChangeState.
        /// </summary>
        public void RegisterChangeState(IItemWithChangeState child)
        {
            _changeStateAggregator.RegisterChild(child);
        }

        public void UnregisterChangeState(IItemWithChangeState child)
        {
            _changeStateAggregator.UnregisterChild(child);
        }

        // Parameters handling.
        // -------------------
        protected ReviewAttributeAggregator ReviewAttributeAggregator => _reviewAttributeAggregator;

        // Menu state management.
        // ---------------------
        public abstract bool IsEnabled { get; }
        public abstract AccessT Access { get; }
        public abstract bool InvokePostEditActions { get; set; }
        public abstract bool InvokeExitActions { get; set; }
        public abstract string NodePath { get; }
        public abstract void ForceLayoutUpdate();

        // Private fields
        // --------------
        private readonly MenuLayoutViewModelBase _parentViewModel;
        private bool _isVisible;    // Helps to hide Invisible/EditDisplay pages that are not at top level.
        private readonly ReviewAttributeAggregator _reviewAttributeAggregator;
        private readonly ChangeStateAggregator _changeStateAggregator;
        private bool _disposed;
    }
}
