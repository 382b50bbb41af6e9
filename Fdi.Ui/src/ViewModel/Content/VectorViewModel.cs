/*
 * Groups the items of a vector layout element under one heading. Parameters become parameter view
 * models registered with a change-state aggregator, variants become variant view models, and other
 * item types are skipped. The aggregator's combined change state is mirrored into ChangeState and,
 * unless the display options request a custom image, into a matching icon. Dispose unregisters and
 * disposes each child before releasing the aggregator.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Fdi.DeviceAccess;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Content
{
    internal sealed class VectorViewModel : ViewModelBase, IVectorViewModel
    {
        private readonly IUidRendererState _rendererState;
        private readonly DeviceContext _deviceContext;
        private readonly ChangeStateAggregator _changeStateAggregator;
        private ChangeState _changeState;
        private object _changeStateImage;
        private DisplayOptions _displayOptions;

        /// <summary>
        /// Children in layout order; an entry can be null when a parameter view model could not be
        /// created.
        /// </summary>
        private readonly List<IViewModelBase> _items = new();

        internal VectorViewModel(VectorT vector, HandlingT gridHandling, DeviceContext deviceContext,
            LayoutViewModelBase parentMenuLayoutViewModel, IUidRendererState rendererState) : base(rendererState)
        {
            _rendererState = rendererState;
            _deviceContext = deviceContext;

            // The aggregator raises AggregatedChangeState changes, which the handler below copies
            // into ChangeState.
            _changeStateAggregator = new ChangeStateAggregator(null);
            _changeStateAggregator.PropertyChanged += OnChangeStateAggregatorPropertyChanged;

            Label = vector.Heading;

            // A missing or empty item list leaves the vector with only its heading.
            if (vector.Items?.Items is null || !vector.Items.Items.Any())
            {
                return;
            }

            foreach (var item in vector.Items.Items)
            {
                if (item is ParameterT parameter)
                {
                    // A read-only grid forces each parameter to read-only by changing the layout
                    // object itself before its view model is built; any other grid handling leaves
                    // the parameter's own handling.
                    if (gridHandling == HandlingT.ro)
                    {
                        parameter.Handling = HandlingT.ro;
                    }

                    _items.Add(CreateParameterViewModel(parameter, parentMenuLayoutViewModel));
                }
                else if (item is VariantT variant)
                {
                    _items.Add(new VariantViewModel(variant, _rendererState));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            foreach (var item in _items)
            {
                // Children are unregistered before disposal so the aggregator stops tracking them.
                if (item is IItemWithChangeState changeStateItem)
                {
                    _changeStateAggregator.UnregisterChild(changeStateItem);
                }

                // The null-conditional call covers null entries added when creation failed.
                item?.Dispose();
            }

            _changeStateAggregator.PropertyChanged -= OnChangeStateAggregatorPropertyChanged;
            DisposeObject(_changeStateAggregator);
            base.Dispose(disposing);
        }

        public ReadOnlyCollection<IViewModelBase> Items => _items.AsReadOnly();

        public ChangeState ChangeState
        {
            get => _changeState;
            private set
            {
                _changeState = value;
                OnPropertyChanged(nameof(ChangeState));
            }
        }

        public object ChangeStateImage
        {
            get => _changeStateImage;
            set
            {
                OwnerThread.VerifyAccess();
                _changeStateImage = value;
                OnPropertyChanged(nameof(ChangeStateImage));
            }
        }

        public DisplayOptions DisplayOptions
        {
            get => _displayOptions;
            set
            {
                OwnerThread.VerifyAccess();

                // Setting the same options again does nothing, so the image is not recomputed and
                // no notification is raised.
                if (_displayOptions == value)
                {
                    return;
                }

                _displayOptions = value;
                UpdateChangeStateImageIfRequired();
                OnPropertyChanged(nameof(DisplayOptions));
            }
        }

        private ParameterViewModelBase CreateParameterViewModel(ParameterT uidParameter,
            LayoutViewModelBase parentMenuLayoutViewModel)
        {
            var parameterViewModel = ParameterViewModelBase.CreateParameterViewModel(_rendererState, _deviceContext,
                uidParameter, parentMenuLayoutViewModel, false);

            // Null results are not registered with the aggregator, but the caller still adds them
            // to the list.
            if (parameterViewModel is null)
            {
                return null;
            }

            _changeStateAggregator.RegisterChild(parameterViewModel);

            return parameterViewModel;
        }

        private void OnChangeStateAggregatorPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.PropertyName != nameof(ChangeStateAggregator.AggregatedChangeState))
            {
                return;
            }

            // Copied before the image refresh, because the image is looked up from ChangeState.
            ChangeState = _changeStateAggregator.AggregatedChangeState;
            UpdateChangeStateImageIfRequired();
        }

        private object GetChangeStateImage(ChangeState changeState)
        {
            // NotModified and any unlisted state show no icon.
            return changeState switch
            {
                Fdi.Ui.ViewModel.ChangeState.Modified => LocalizedResources[ResourceKey.ModifiedIconKey],
                Fdi.Ui.ViewModel.ChangeState.Warning => LocalizedResources[ResourceKey.WarningIconKey],
                Fdi.Ui.ViewModel.ChangeState.Error => LocalizedResources[ResourceKey.ErrorIconKey],
                Fdi.Ui.ViewModel.ChangeState.NotModified => null,
                _ => null
            };
        }

        private void UpdateChangeStateImageIfRequired()
        {
            // With UseCustomChangeStateImage set, the image is left to whoever sets
            // ChangeStateImage, and state changes do not overwrite it.
            if (!DisplayOptions.HasFlag(DisplayOptions.UseCustomChangeStateImage))
            {
                ChangeStateImage = GetChangeStateImage(ChangeState);
            }
        }
    }
}
