using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// What a chart and a graph share: a data item store of their own at their cycle time, named
    /// axes kept across layouts, the init actions once the store exists and then the
    /// initialization of their items (parameters or waveforms), a refresh timer, and on disposal
    /// the release of the items, the exit actions and the release of the store.
    /// </summary>
    internal abstract class ChartViewModelBase<TItem> : ViewModelBase
        where TItem : ViewModelBase, IAsyncInitialization, IAsyncUninitialization
    {
        protected readonly IUidRendererState _rendererState;
        protected readonly DeviceContext _deviceContext;
        private readonly LayoutViewModelBase _parentViewModel;
        protected readonly List<AxisViewModel> _axes = new List<AxisViewModel>();
        private DataItemStore _dataItemStore;
        protected DispatcherTimer _refreshTimer;
        protected bool _initialized;
        protected bool _disposed;
        private bool _isEnabled = true;

        protected ChartViewModelBase(IUidRendererState rendererState, DeviceContext deviceContext, LayoutViewModelBase parentViewModel)
            : base(rendererState)
        {
            _rendererState = rendererState;
            _deviceContext = deviceContext;
            _parentViewModel = parentViewModel;
        }

        internal DataItemStore DataItemStore => _dataItemStore;

        internal DeviceContext DeviceContext => _deviceContext;

        public ILayoutViewModelBase ParentViewModel => _parentViewModel;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Cycle time (ms) of the subscriptions and of the refresh timer.
        /// </summary>
        public abstract uint CycleTime { get; }

        /// <summary>
        /// "chart" or "graph", for the trace.
        /// </summary>
        protected abstract string Kind { get; }

        protected abstract UiElementSizeableT Layout { get; }

        protected abstract ActionListT InitActionList { get; }

        protected abstract ActionListT ExitActionList { get; }

        /// <summary>
        /// The items initialized once the init actions have run, and released on disposal.
        /// </summary>
        protected abstract IEnumerable<TItem> Items { get; }

        /// <summary>
        /// The items are initialized and the refresh timer is made (not started).
        /// </summary>
        protected abstract void OnInitialized();

        protected abstract void OnRefreshTimer(object sender, EventArgs e);

        /// <summary>
        /// Disposes the items (and what else the view model owns but the axes).
        /// </summary>
        protected abstract void DisposeItems();

        /// <summary>
        /// Called by the derived constructor once its layout is taken (the cycle time comes from
        /// it).
        /// </summary>
        protected void CreateDataItemStore()
        {
            _dataItemStore = new DataItemStore(
                _deviceContext.EditContext.DeviceModel,
                _rendererState.Trace,
                _rendererState.Dispatcher,
                _rendererState.Context == Dtm.Ui.Context.Online,
                CycleTime,
                OnDataItemStoreCreated);
        }

        /// <summary>
        /// Axes are matched by name and keep their view model (and zoom) across layouts.
        /// </summary>
        protected void UpdateAxes(AxisT[] layoutAxes)
        {
            var axes = layoutAxes?.Where(axis => axis != null).ToArray() ?? new AxisT[0];
            foreach (var axisViewModel in _axes.Where(a => axes.All(axis => axis.Name != a.Name)).ToList())
            {
                _axes.Remove(axisViewModel);
                DisposeObject(axisViewModel);
            }
            foreach (var axis in axes)
            {
                var axisViewModel = _axes.FirstOrDefault(a => a.Name == axis.Name);
                if (axisViewModel == null)
                {
                    _axes.Add(new AxisViewModel(_rendererState, _deviceContext, axis));
                }
                else
                {
                    axisViewModel.Update(axis);
                }
            }
        }

        private void OnDataItemStoreCreated(Exception exception)
        {
            if (_disposed)
            {
                return;
            }

            if (exception != null)
            {
                TraceException(exception);
                IsEnabled = false;
                return;
            }

            _deviceContext.ExecuteActionList(InitActionList, succeeded =>
            {
                if (!succeeded)
                {
                    Trace(TraceEventTypes.Warning, "Init actions of {0} {1} failed.", Kind, Layout.NodePath);
                }
                InitializeItems();
                return null;
            });
        }

        private void InitializeItems()
        {
            var items = Items.ToList();
            int pending = items.Count + 1;
            void completed(Exception exception)
            {
                TraceException(exception);
                if (--pending == 0)
                {
                    InitializationCompleted();
                }
            }

            foreach (var item in items)
            {
                AsyncInitializeObject(item, completed);
            }
            completed(null);
        }

        private void InitializationCompleted()
        {
            if (_disposed)
            {
                return;
            }

            _initialized = true;
            _refreshTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(CycleTime), DispatcherPriority.Background, OnRefreshTimer, OwnerThread);
            OnInitialized();
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            _refreshTimer?.Stop();
            _refreshTimer = null;

            var items = Items.ToList();
            var dataItemStore = _dataItemStore;
            var wasInitialized = _initialized;
            _initialized = false;

            void releaseStore()
            {
                dataItemStore?.Uninitialize(TraceException);
            }

            if (wasInitialized)
            {
                int pending = items.Count + 1;
                void itemReleased(Exception exception)
                {
                    TraceException(exception);
                    if (--pending == 0)
                    {
                        _deviceContext.ExecuteActionList(ExitActionList, succeeded =>
                        {
                            releaseStore();
                            return null;
                        });
                    }
                }

                foreach (var item in items)
                {
                    AsyncUninitializeObject(item, itemReleased);
                }
                itemReleased(null);
            }
            else
            {
                releaseStore();
            }

            DisposeItems();
            foreach (var axis in _axes)
            {
                DisposeObject(axis);
            }

            base.Dispose(disposing);
        }

        protected void TraceException(Exception exception)
        {
            if (exception != null)
            {
                Trace(TraceEventTypes.Warning, "{0}", exception.Message);
            }
        }
    }
}
