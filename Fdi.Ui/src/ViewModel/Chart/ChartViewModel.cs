/*
 * Turns one chart layout element into a view model whose sources and axes are matched by name, so
 * each layout update changes only what differs. The constructor reads the layout first and then
 * creates the data item store, because the store's cycle time comes from the layout. Once the
 * store is ready, the base class runs the init actions and initializes the parameters, then calls
 * OnInitialized, which starts the refresh timer. Each tick runs the refresh actions, if there are
 * any, before raising ChartRefreshed. PerformZoom writes the axes one at a time through callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Layout;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// A chart of the device description (trend, gauge or bar chart). It subscribes the values
    /// of its sources' parameters in a store of its own, at the chart's cycle time, runs the
    /// chart's init, refresh and exit actions, and raises ChartRefreshed once per cycle so that
    /// a trend view takes a sample.
    /// </summary>
    internal sealed class ChartViewModel : ChartViewModelBase<ChartParameterViewModel>, IChartViewModel
    {
        /// <summary>
        /// Entries are always ChartSourceViewModel, which is why they are cast throughout;
        /// UpdateChart is the only place they are added or removed.
        /// </summary>
        private readonly ObservableCollection<IChartSourceViewModel> _sources = new ObservableCollection<IChartSourceViewModel>();
        /// <summary>
        /// Replaced on each Update; every layout-derived property reads it live, so those
        /// properties change as soon as this field does.
        /// </summary>
        private ChartT _chart;

        internal ChartViewModel(IUidRendererState rendererState, DeviceContext deviceContext, ChartT chart, LayoutViewModelBase parentViewModel)
            : base(rendererState, deviceContext, parentViewModel)
        {
            Sources = new ReadOnlyObservableCollection<IChartSourceViewModel>(_sources);

            // This must run before CreateDataItemStore, since CycleTime reads _chart. The changes
            // are discarded here because the base class initializes every current item after the
            // init actions anyway.
            UpdateChart(chart, out _);

            CreateDataItemStore();
        }

        /// <summary>
        /// A chart is visible unless a visibility is given and it is false.
        /// </summary>
        public bool IsVisible => !_chart.VisibilitySpecified || _chart.Visibility;

        public Visibility Visibility => IsVisible ? Visibility.Visible : Visibility.Collapsed;

        public GaugeColorEddType EnumEddType => LayoutSettings.EnumEddType;

        public ChartTypeT Type => _chart.Type;

        public SizeT Width => _chart.WidthSpecified ? _chart.Width : SizeT.MEDIUM;

        public SizeT Height => _chart.HeightSpecified ? _chart.Height : SizeT.MEDIUM;

        /// <summary>
        /// The chart's cycle time (ms): the layout's, but not below the protocol's minimum; the
        /// protocol's default when the layout gives none.
        /// </summary>
        public override uint CycleTime => GetCycleTime(LayoutSettings, _chart.CycleTimeSpecified, _chart.CycleTime);

        /// <summary>
        /// The shown time span (ms): the layout's, or the protocol's default.
        /// </summary>
        public ulong Length => _chart.LengthSpecified && _chart.Length > 0 ? _chart.Length : LayoutSettings.DefaultChartLength;

        /// <summary>
        /// Worked example with a minimum of 100: an unspecified or zero cycle time gives the
        /// default; 50 becomes 100; 500 stays 500. GraphViewModel uses this too.
        /// </summary>
        internal static uint GetCycleTime(UidLayoutSettings layoutSettings, bool cycleTimeSpecified, uint cycleTime)
        {
            if (!cycleTimeSpecified || cycleTime == 0)
            {
                return layoutSettings.DefaultChartCycleTime;
            }

            return System.Math.Max(cycleTime, layoutSettings.MinimumSupportedChartCycleTime);
        }

        public ReadOnlyObservableCollection<IChartSourceViewModel> Sources { get; }

        public event EventHandler ChartUpdated;

        public event EventHandler ChartRefreshed;

        internal AxisViewModel FindAxisByName(string name)
        {
            // A null or empty name returns null without searching; if names repeat, the first axis
            // wins.
            return string.IsNullOrEmpty(name) ? null : _axes.FirstOrDefault(axis => axis.Name == name);
        }

        internal override void Update(object updatedLayout)
        {
            base.Update(updatedLayout);
            // The base update still runs after disposal; layouts that are not charts are ignored.
            if (_disposed || !(updatedLayout is ChartT chart))
            {
                return;
            }

            UpdateChart(chart, out var parameterChanges);
            // Before initialization the changes are not applied one by one, because
            // InitializeItems will pick up every parameter from Items.
            if (_initialized)
            {
                foreach (var removed in parameterChanges.Removed)
                {
                    // Each removed parameter is uninitialized asynchronously and disposed without
                    // waiting for that to finish; failures are only traced.
                    AsyncUninitializeObject(removed, exception => TraceException(exception));
                    DisposeObject(removed);
                }
                foreach (var added in parameterChanges.Added)
                {
                    AsyncInitializeObject(added, exception => TraceException(exception));
                }
                RaiseChartUpdated();
            }
        }

        /// <summary>
        /// Writes the shown ranges (view minimum/maximum) of every axis to the device, one axis
        /// after the other.
        /// </summary>
        public void PerformZoom(Action<Exception> continuation)
        {
            WriteNextAxis(0, continuation);
        }

        private void WriteNextAxis(int index, Action<Exception> continuation)
        {
            // The end of the chain, reached at once when there are no axes; the continuation
            // always gets null here.
            if (index >= _axes.Count)
            {
                continuation?.Invoke(null);
                return;
            }

            // The next axis is written only from the previous write's callback, so the writes
            // never overlap.
            _axes[index].WriteViewMinViewMax(() => WriteNextAxis(index + 1, continuation));
        }

        /// <summary>
        /// Gathers the parameter changes of all sources in one layout update.
        /// </summary>
        private sealed class ParameterChanges
        {
            internal readonly List<ChartParameterViewModel> Added = new List<ChartParameterViewModel>();
            internal readonly List<ChartParameterViewModel> Removed = new List<ChartParameterViewModel>();
        }

        private void UpdateChart(ChartT chart, out ParameterChanges changes)
        {
            _chart = chart;
            Label = chart.Label;
            Help = chart.Help;
            changes = new ParameterChanges();

            UpdateAxes(chart.AxisList?.Axis);

            // Sources are matched by name as well.
            var sources = chart.SourceList?.Source ?? new ChartSourceT[0];
            // ToList lets _sources change inside the loop. A vanished source's parameters are
            // counted as removed before the source is disposed.
            foreach (var sourceViewModel in _sources.Cast<ChartSourceViewModel>().Where(s => sources.All(source => source.Name != s.Name)).ToList())
            {
                _sources.Remove(sourceViewModel);
                changes.Removed.AddRange(sourceViewModel.ParameterViewModels);
                DisposeObject(sourceViewModel);
            }
            foreach (var source in sources.Where(source => source != null))
            {
                var sourceViewModel = _sources.Cast<ChartSourceViewModel>().FirstOrDefault(s => s.Name == source.Name);
                if (sourceViewModel == null)
                {
                    sourceViewModel = new ChartSourceViewModel(_rendererState, this, source);
                    _sources.Add(sourceViewModel);
                }
                // The source works out which of its own parameters were added or removed; both
                // lists are merged into the chart's changes.
                sourceViewModel.Update(source, out var added, out var removed);
                changes.Added.AddRange(added);
                changes.Removed.AddRange(removed);
            }

            // Only these three are raised here, because they depend directly on _chart.
            OnPropertyChanged(nameof(IsVisible));
            OnPropertyChanged(nameof(Visibility));
            OnPropertyChanged(nameof(Type));
        }

        protected override string Kind => "chart";

        protected override UiElementSizeableT Layout => _chart;

        protected override ActionListT InitActionList => _chart.InitActionList;

        protected override ActionListT ExitActionList => _chart.ExitActionList;

        /// <summary>
        /// Flattens the parameters of every source into a fresh list, so callers can enumerate it
        /// while sources change.
        /// </summary>
        protected override IEnumerable<ChartParameterViewModel> Items =>
            _sources.Cast<ChartSourceViewModel>().SelectMany(source => source.ParameterViewModels).ToList();

        protected override void OnInitialized()
        {
            // The base class has just created the timer at CycleTime in InitializationCompleted.
            _refreshTimer.Start();
            RaiseChartUpdated();
        }

        protected override void OnRefreshTimer(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            // The interval is checked on every tick, so a new cycle time from a layout update
            // takes effect at the next tick.
            if (_refreshTimer.Interval.TotalMilliseconds != CycleTime)
            {
                _refreshTimer.Interval = TimeSpan.FromMilliseconds(CycleTime);
            }

            // Stopping the timer keeps ticks from overlapping an action run; the callback restarts
            // it unless the chart has been disposed meanwhile.
            if (_chart.RefreshActionList?.Action != null && _chart.RefreshActionList.Action.Length > 0)
            {
                // The sample is taken after the refresh actions have updated the values.
                _refreshTimer.Stop();
                _deviceContext.ExecuteActionList(_chart.RefreshActionList, succeeded =>
                {
                    if (!_disposed)
                    {
                        ChartRefreshed?.Invoke(this, EventArgs.Empty);
                        _refreshTimer.Start();
                    }
                    return null;
                });
                return;
            }

            // With no refresh actions, the sample is taken directly on every tick.
            ChartRefreshed?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseChartUpdated()
        {
            ChartUpdated?.Invoke(this, EventArgs.Empty);
            RaiseLayoutUpdatedEvent();
        }

        protected override void DisposeItems()
        {
            // Only the sources are disposed here; the base class disposes the axes.
            foreach (var source in _sources.ToList())
            {
                DisposeObject(source);
            }
        }
    }
}
