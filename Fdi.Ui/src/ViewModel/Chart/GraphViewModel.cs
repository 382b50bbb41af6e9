/*
 * Turns one graph layout element into a view model that holds waveforms, named vertical axes and
 * an optional horizontal axis, all matched by name across layout updates. Waveforms report new
 * data through HandleDataUpdateRequest. The graph queues a single ProcessDataUpdates on the
 * dispatcher, which applies every waveform's data and raises GraphRefreshed once. One waveform at
 * a time may enter an edit; while it lasts, the refresh timer is stopped and data updates are only
 * flagged, and ExitModificationPendingState restarts the timer and replays them. Each refresh tick
 * runs the graph's refresh actions and then each waveform's refresh in turn, and ticks are skipped
 * while a chain is still running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Fdi.Frame;
using Fdi.Ui.Common;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// A graph of the device description: waveforms over a horizontal axis and named vertical
    /// axes. The waveforms subscribe their arrays in the graph's own store; their updates are
    /// applied together (one GraphRefreshed per batch). While a waveform is being edited the
    /// graph holds back updates and refreshes, and applies them when the edit ends.
    /// </summary>
    internal sealed class GraphViewModel : ChartViewModelBase<WaveformViewModel>, IGraphViewModel
    {
        /// <summary>
        /// Every waveform in layout order; entries are always WaveformViewModel.
        /// </summary>
        private readonly ObservableCollection<IWaveformViewModel> _waveforms = new ObservableCollection<IWaveformViewModel>();
        /// <summary>
        /// The visible subset, kept in Waveforms order by OnWaveformPropertyChanged. A new waveform
        /// enters it only when its IsVisible changes.
        /// </summary>
        private readonly ObservableCollection<IWaveformViewModel> _visibleWaveforms = new ObservableCollection<IWaveformViewModel>();
        private GraphT _graph;
        /// <summary>
        /// Kept apart from _axes and disposed in DisposeItems; FindAxisByName searches it last, and
        /// PerformZoom writes it first.
        /// </summary>
        private AxisViewModel _horizontalAxis;
        /// <summary>
        /// True while a waveform's edit is in progress; set and cleared only by the two
        /// modification-state methods.
        /// </summary>
        private bool _modificationPending;
        /// <summary>
        /// A waveform has asked for an update that has not been applied yet.
        /// </summary>
        private bool _dataUpdatePending;
        /// <summary>
        /// ProcessDataUpdates is queued on the dispatcher; this stops further requests from
        /// queueing it again.
        /// </summary>
        private bool _dataUpdateScheduled;
        /// <summary>
        /// A refresh chain is in progress; ticks arriving meanwhile are skipped.
        /// </summary>
        private bool _refreshRunning;

        internal GraphViewModel(IUidRendererState rendererState, DeviceContext deviceContext, GraphT graph, LayoutViewModelBase parentViewModel)
            : base(rendererState, deviceContext, parentViewModel)
        {
            Waveforms = new ReadOnlyObservableCollection<IWaveformViewModel>(_waveforms);
            VisibleWaveforms = new ReadOnlyObservableCollection<IWaveformViewModel>(_visibleWaveforms);

            // As for the chart, the layout must be read before the store is created. The lists are
            // empty at this point.
            UpdateGraph(graph, out _, out _);

            CreateDataItemStore();
        }

        public bool IsVisible => !_graph.VisibilitySpecified || _graph.Visibility;

        public Visibility Visibility => IsVisible ? Visibility.Visible : Visibility.Collapsed;

        public SizeT Width => _graph.WidthSpecified ? _graph.Width : SizeT.MEDIUM;

        public SizeT Height => _graph.HeightSpecified ? _graph.Height : SizeT.MEDIUM;

        /// <summary>
        /// Cycle time (ms) of the graph's subscriptions and refresh actions.
        /// </summary>
        public override uint CycleTime => ChartViewModel.GetCycleTime(LayoutSettings, _graph.CycleTimeSpecified, _graph.CycleTime);

        public ReadOnlyObservableCollection<IWaveformViewModel> Waveforms { get; }

        public ReadOnlyObservableCollection<IWaveformViewModel> VisibleWaveforms { get; }

        public IAxisViewModel HorizontalAxis => _horizontalAxis;

        public event EventHandler GraphUpdated;

        public event EventHandler GraphRefreshed;

        internal AxisViewModel FindAxisByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            // Vertical axes are searched first; the horizontal axis matches only if none of them
            // does.
            return _axes.FirstOrDefault(axis => axis.Name == name)
                ?? (_horizontalAxis != null && _horizontalAxis.Name == name ? _horizontalAxis : null);
        }

        /// <summary>
        /// Reads NUMBER_OF_POINTS of a waveform: an unsigned number in invariant notation.
        /// Anything else is traced and gives 0.
        /// </summary>
        internal uint ExtractUIntValue(string value)
        {
            // For example, " 12 " gives 12.
            if (uint.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out uint result))
            {
                return result;
            }

            // Fallback for decimal or exponent notation: "12.7" gives 12 (truncated) and "1e3"
            // gives 1000. "-1", NaN and values above uint.MaxValue fail and reach the trace.
            if (double.TryParse(value?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double number) && number >= 0 && number <= uint.MaxValue)
            {
                return (uint)number;
            }

            Trace(TraceEventTypes.Warning, "Invalid NUMBER_OF_POINTS '{0}' received for graph {1}.", value, _graph.NodePath);
            return 0;
        }

        /// <summary>
        /// A waveform has new data. The waveforms apply their data together on the next turn of
        /// the dispatcher, unless an edit is pending (then when it ends).
        /// </summary>
        internal void HandleDataUpdateRequest()
        {
            // The flag is set even when the method returns early, so the request survives until an
            // edit ends or the queued call runs.
            _dataUpdatePending = true;
            if (_modificationPending || _dataUpdateScheduled || _disposed)
            {
                return;
            }

            _dataUpdateScheduled = true;
            // Requests from several waveforms before this call runs are merged into one batch.
            OwnerThread.BeginInvoke((Action)ProcessDataUpdates);
        }

        private void ProcessDataUpdates()
        {
            // Cleared first, so a request arriving during processing queues a new call.
            _dataUpdateScheduled = false;
            // If an edit began after scheduling, _dataUpdatePending stays set and is replayed when
            // the edit ends.
            if (_disposed || _modificationPending || !_dataUpdatePending)
            {
                return;
            }

            _dataUpdatePending = false;
            // Every waveform is processed, not only those that asked.
            foreach (var waveform in _waveforms.Cast<WaveformViewModel>())
            {
                waveform.ProcessDataUpdate();
            }
            GraphRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A waveform starts an edit: updates and refreshes are held back until it ends. Only
        /// one edit can be pending at a time.
        /// </summary>
        internal void EnterModificationPendingState(Action<Exception> continuation)
        {
            // A second edit is rejected through the continuation, and the state is left unchanged.
            if (_modificationPending)
            {
                continuation(new InvalidOperationException("Another waveform of the graph is being modified."));
                return;
            }

            _modificationPending = true;
            // The timer is null before initialization; OnInitialized then leaves it stopped while
            // the edit lasts.
            _refreshTimer?.Stop();
            continuation(null);
        }

        /// <summary>
        /// The edit has ended: held back updates are applied and refreshes go on.
        /// </summary>
        internal void ExitModificationPendingState()
        {
            if (!_modificationPending)
            {
                return;
            }

            _modificationPending = false;
            if (_initialized && !_disposed)
            {
                _refreshTimer?.Start();
            }
            // Replays a request that was held back during the edit.
            if (_dataUpdatePending)
            {
                HandleDataUpdateRequest();
            }
        }

        internal override void Update(object updatedLayout)
        {
            base.Update(updatedLayout);
            if (_disposed || !(updatedLayout is GraphT graph))
            {
                return;
            }

            UpdateGraph(graph, out var added, out var removed);
            // Before initialization, the base class initializes the new waveforms together with
            // all the others.
            if (!_initialized)
            {
                return;
            }

            foreach (var waveform in removed)
            {
                // Uninitialization is not awaited before the waveform is disposed; failures are
                // only traced.
                AsyncUninitializeObject(waveform, TraceException);
                DisposeObject(waveform);
            }

            // One count per added waveform plus one extra, released last. For example, 2 added and
            // 3 kept give 3 + 3 = 6 completions before GraphUpdated is raised once.
            int pending = added.Count + 1;
            void completed(Exception exception)
            {
                TraceException(exception);
                if (--pending == 0)
                {
                    GraphUpdated?.Invoke(this, EventArgs.Empty);
                    RaiseLayoutUpdatedEvent();
                }
            }

            foreach (var waveform in added)
            {
                AsyncInitializeObject(waveform, completed);
            }

            // The kept waveforms take their new layout.
            var keptWaveforms = _waveforms.Cast<WaveformViewModel>().Except(added).ToList();
            pending += keptWaveforms.Count;
            foreach (var waveform in keptWaveforms)
            {
                var layout = graph.WaveformList?.Waveform?.FirstOrDefault(w => w != null && w.Name == waveform.Name);
                // A kept waveform with no matching layout counts as done straight away.
                if (layout == null)
                {
                    completed(null);
                    continue;
                }
                waveform.UpdateWaveform(layout, () => completed(null));
            }
            // Releases the extra count, so the event cannot fire before every count has been
            // added.
            completed(null);
        }

        /// <summary>
        /// Writes the shown ranges (view minimum/maximum) of the axes to the device.
        /// </summary>
        public void PerformZoom(Action continuation)
        {
            var axes = new List<AxisViewModel>();
            // The horizontal axis is written first, then the vertical axes in order.
            if (_horizontalAxis != null)
            {
                axes.Add(_horizontalAxis);
            }
            axes.AddRange(_axes);
            WriteNextAxis(axes, 0, continuation);
        }

        private static void WriteNextAxis(List<AxisViewModel> axes, int index, Action continuation)
        {
            if (index >= axes.Count)
            {
                continuation?.Invoke();
                return;
            }

            axes[index].WriteViewMinViewMax(() => WriteNextAxis(axes, index + 1, continuation));
        }

        private void UpdateGraph(GraphT graph, out List<WaveformViewModel> added, out List<WaveformViewModel> removed)
        {
            _graph = graph;
            Label = graph.Label;
            Help = graph.Help;

            UpdateAxes(graph.AxisList?.Axis);

            // There are three cases. If the axis is gone, its view model is disposed. If it is new
            // or renamed, a fresh view model is made and the old zoom is lost. If the name is the
            // same, the axis is updated in place.
            if (graph.HorizontalAxis == null)
            {
                DisposeObject(_horizontalAxis);
                _horizontalAxis = null;
                OnPropertyChanged(nameof(HorizontalAxis));
            }
            else if (_horizontalAxis == null || _horizontalAxis.Name != graph.HorizontalAxis.Name)
            {
                DisposeObject(_horizontalAxis);
                _horizontalAxis = new AxisViewModel(_rendererState, _deviceContext, graph.HorizontalAxis);
                OnPropertyChanged(nameof(HorizontalAxis));
            }
            else
            {
                _horizontalAxis.Update(graph.HorizontalAxis);
            }

            // Waveforms are matched by name.
            added = new List<WaveformViewModel>();
            removed = new List<WaveformViewModel>();
            var waveforms = graph.WaveformList?.Waveform?.Where(waveform => waveform != null).ToArray() ?? new WaveformT[0];
            // ToList allows removal during the loop. Unsubscribing stops the handler for a
            // waveform that is leaving; disposal is left to Update.
            foreach (var waveformViewModel in _waveforms.Cast<WaveformViewModel>().Where(w => waveforms.All(waveform => waveform.Name != w.Name)).ToList())
            {
                waveformViewModel.PropertyChanged -= OnWaveformPropertyChanged;
                _waveforms.Remove(waveformViewModel);
                _visibleWaveforms.Remove(waveformViewModel);
                removed.Add(waveformViewModel);
            }
            foreach (var waveform in waveforms)
            {
                // Existing waveforms are skipped here, and Update then gives them their layout. If
                // names repeat in the layout, only the first gets a view model.
                if (_waveforms.Cast<WaveformViewModel>().Any(w => w.Name == waveform.Name))
                {
                    continue;
                }

                var waveformViewModel = new WaveformViewModel(_rendererState, this, waveform);
                waveformViewModel.PropertyChanged += OnWaveformPropertyChanged;
                _waveforms.Add(waveformViewModel);
                added.Add(waveformViewModel);
            }

            OnPropertyChanged(nameof(IsVisible));
            OnPropertyChanged(nameof(Visibility));
        }

        /// <summary>
        /// Keeps VisibleWaveforms in the order of Waveforms, holding the visible ones only.
        /// </summary>
        private void OnWaveformPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IWaveformViewModel.IsVisible) || !(sender is IWaveformViewModel waveform))
            {
                return;
            }

            if (waveform.IsVisible && !_visibleWaveforms.Contains(waveform))
            {
                // The position among the visible entries of Waveforms. For example, with A, B and
                // C where A and C are visible and B becomes visible, the index is 1, so B goes
                // between A and C. The clamp covers a visible list that lags behind.
                int index = _waveforms.Where(w => w.IsVisible).ToList().IndexOf(waveform);
                _visibleWaveforms.Insert(Math.Min(Math.Max(index, 0), _visibleWaveforms.Count), waveform);
            }
            else if (!waveform.IsVisible)
            {
                _visibleWaveforms.Remove(waveform);
            }
        }

        protected override string Kind => "graph";

        protected override UiElementSizeableT Layout => _graph;

        protected override ActionListT InitActionList => _graph.InitActionList;

        protected override ActionListT ExitActionList => _graph.ExitActionList;

        /// <summary>
        /// A snapshot, so enumeration is safe while the waveforms change.
        /// </summary>
        protected override IEnumerable<WaveformViewModel> Items => _waveforms.Cast<WaveformViewModel>().ToList();

        protected override void OnInitialized()
        {
            // An edit begun before initialization finished keeps the timer stopped;
            // ExitModificationPendingState starts it later.
            if (!_modificationPending)
            {
                _refreshTimer.Start();
            }
            GraphUpdated?.Invoke(this, EventArgs.Empty);
            RaiseLayoutUpdatedEvent();
        }

        /// <summary>
        /// Runs the refresh actions of the graph and of its waveforms, one after the other, in
        /// one action sequence.
        /// </summary>
        protected override void OnRefreshTimer(object sender, EventArgs e)
        {
            // A tick is dropped, not queued, while an edit or an earlier chain is running.
            if (_disposed || _modificationPending || _refreshRunning)
            {
                return;
            }

            _refreshRunning = true;
            // A snapshot, so a layout update during the chain does not change which waveforms are
            // refreshed.
            var waveforms = _waveforms.Cast<WaveformViewModel>().ToList();

            // next(i) builds the continuation that refreshes waveform i and hands it next(i + 1).
            // After the last waveform it clears _refreshRunning.
            Func<bool, ActionExecutionInfo> next(int index)
            {
                return started =>
                {
                    if (index < waveforms.Count)
                    {
                        return waveforms[index].Refresh(next(index + 1), started);
                    }

                    _refreshRunning = false;
                    return null;
                };
            }

            // Inside a running action sequence the waveforms chain their actions onto it.
            bool graphHasRefreshActions = _graph.RefreshActionList?.Action != null && _graph.RefreshActionList.Action.Length > 0;
            // The first waveform is told whether the graph's own refresh actions ran, so the
            // waveforms chain onto that sequence.
            _deviceContext.ExecuteActionList(_graph.RefreshActionList, succeeded => next(0)(graphHasRefreshActions));
        }

        protected override void DisposeItems()
        {
            // The handler is removed before disposal; the base class disposes only the vertical
            // axes, so the horizontal one is disposed here.
            foreach (var waveform in _waveforms.Cast<WaveformViewModel>().ToList())
            {
                waveform.PropertyChanged -= OnWaveformPropertyChanged;
                DisposeObject(waveform);
            }
            DisposeObject(_horizontalAxis);
        }
    }
}
