/*
 * Keeps the chart's axes in step with axis view models: one x-axis, an auto y-axis for callers
 * without a view model, and one y-axis per view model. Each axis view is reference counted, so
 * callers asking for the same axis share it; it is created on first request and torn down when its
 * count returns to zero. Each y-axis gets a hidden one-point series. The first y-axis becomes the
 * chart's SecondaryAxis, which is handed to another y-axis when it is released. Zooming applies
 * one shared factor to every axis, then writes the visible ranges back to the view models on the
 * dispatcher and fires the completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fdi.Ui.View.SyncFusion.Common;
using Fdi.Ui.ViewModel;
using Syncfusion.UI.Xaml.Charts;

namespace Fdi.Ui.View.SyncFusion.Graph
{
    /// <summary>
    /// Helper class to manage y axis dictionary of the ViewModel axis to its corresponding defalt YAxis
    /// </summary>
    internal class AxesManager : IDisposable
    {
        private readonly System.Windows.Threading.Dispatcher _dispatcher;
        /// <summary>
        /// One view per view model, shared by every caller that passes that view model.
        /// </summary>
        private readonly Dictionary<IAxisViewModel, AxisViewWithViewModel> _yAxisViews =
                        new Dictionary<IAxisViewModel, AxisViewWithViewModel>();

        /// <summary>
        /// Set once the first y-axis has been made the chart's SecondaryAxis, so later y-axes leave
        /// it alone. Cleared when no y-axis remains to take that role.
        /// </summary>
        private bool _isSecondayAxisInitialized;
        private readonly SfChart _sfChart;
        private AxisViewBase _xAxisView;
        /// <summary>
        /// Used for y-axis requests that pass no view model. Null until the first such request and
        /// again after its last reference is removed.
        /// </summary>
        private AutoAxisView? _autoYAxis;
        /// <summary>
        /// A value of 1 means unzoomed and below 1 means zoomed in. It moves in steps of
        /// ZoomChangeFactor.
        /// </summary>
        private double _zoomFactor = 1;
        private NumericalAxis _dummyAxis = new NumericalAxis() { Visibility = Visibility.Collapsed };
        private const double ZoomChangeFactor = 0.1;
        private readonly Action _onZoomCompletionCallback;
        private readonly Action<IAxisViewBase> _yAxisTypeChangedCallback;
        private const double EPSILON = 1e-10;
        private const int MaximumDecimalPlaces = 14;

        public AxesManager(SfChart sfChart,
                           Action onZoomCompletionCallback,
                           Action<IAxisViewBase> yAxisTypeChangedCallback,
                           System.Windows.Threading.Dispatcher dispatcher)
        {
            _sfChart = sfChart;
            _onZoomCompletionCallback = onZoomCompletionCallback;
            _yAxisTypeChangedCallback = yAxisTypeChangedCallback;
            _dispatcher = dispatcher;
            // On mouse up, visible ranges are copied back to the view models, but only while
            // zoomed in.
            _sfChart.MouseUp += Area_MouseUp;

            // Collapses any axes the chart already has, so only axes assigned here are shown.
            HideDefaultAxes();
        }

        public void Dispose()
        {
            // Views whose count already reached zero were disposed in RemoveYAxisReference, so
            // only still-referenced views are unsubscribed and disposed here.
            foreach (var yAxisView in _yAxisViews)
            {
                if (yAxisView.Value.ReferenceCount != 0)
                {
                    yAxisView.Value.AxisChanged -= OnAxisTypeChanged;
                    yAxisView.Value.RangeChanged -= OnRangeChanged;
                    yAxisView.Value.ReferenceCount = 0;
                    yAxisView.Value.Dispose();
                }
            }
            _yAxisViews.Clear();
            if (_autoYAxis != null)
            {
                _autoYAxis.ReferenceCount = 0;
                _autoYAxis.Dispose();
            }
        }

        public IAxisViewBase CreateAxisOrAddReference(IAxisViewModel axisViewModel, bool isXAxis, bool initializationInProgress)
        {
            // Each call adds one reference and must be paired with a RemoveReference call that
            // passes the same isXAxis flag.
            AxisViewBase axisViewBase = isXAxis ? GetXAxis(axisViewModel, initializationInProgress) :
                                          GetYAxis(axisViewModel, initializationInProgress);
            axisViewBase.ReferenceCount++;
            _sfChart.Visibility = Visibility.Visible;
            return axisViewBase;
        }

        public void RemoveReference(IAxisViewBase axisViewBase, bool isXAxis)
        {
            if (isXAxis)
            {
                RemoveXAxisReference((AxisViewBase)axisViewBase);
            }
            else
            {
                RemoveYAxisReference((AxisViewBase)axisViewBase);
            }
            // Chart visibility depends only on whether any y-axis remains; the x-axis is not
            // considered.
            if (_yAxisViews.Count == 0 && _autoYAxis == null)
            {
                _sfChart.Visibility = Visibility.Collapsed;
            }
            else
            {
                _sfChart.Visibility = Visibility.Visible;
            }
        }

        private void RemoveXAxisReference(AxisViewBase axisViewBase)
        {
            // At zero the x-axis view is dropped, so the next GetXAxis call builds a new one.
            axisViewBase.ReferenceCount--;
            if (axisViewBase.ReferenceCount == 0)
            {
                if (_xAxisView is AxisViewWithViewModel xAxisViewModel)
                {
                    xAxisViewModel.AxisChanged -= OnAxisTypeChanged;
                    xAxisViewModel.RangeChanged -= OnRangeChanged;
                }
                axisViewBase.Dispose();
                _xAxisView = null;
            }
        }

        private void RemoveYAxisReference(AxisViewBase axisViewBase)
        {
            axisViewBase.ReferenceCount--;
            // The count is decremented first. A view that is neither the auto axis nor in the
            // dictionary then returns early without being disposed.
            if (axisViewBase is AutoAxisView autoAxis && _autoYAxis != null && autoAxis == _autoYAxis)
            {
                if (_autoYAxis.ReferenceCount == 0)
                {
                    _autoYAxis = null;
                }
            }
            else if (axisViewBase is AxisViewWithViewModel axisView &&
                        _yAxisViews.ContainsValue(axisView!))
            {
                if (axisView.ReferenceCount == 0)
                {
                    axisView.AxisChanged -= OnAxisTypeChanged;
                    axisView.RangeChanged -= OnRangeChanged;
                    // The caller passes the view, not its view model, so the key is found by
                    // scanning values.
                    var key = _yAxisViews.FirstOrDefault(x => x.Value == axisView).Key;
                    _yAxisViews.Remove(key);
                }
            }
            else
            {
                return;
            }
            // Teardown shared by the auto and view-model y-axes: remove the hidden series, move
            // SecondaryAxis elsewhere if needed, then dispose.
            if (axisViewBase.ReferenceCount == 0)
            {
                TryRemoveSeries(axisViewBase.DummySeries);
                // While the owner sets IsDisposing, SecondaryAxis is not reassigned.
                if (!IsDisposing)
                {
                    AdjustSecondaryAxisIfNecessary(axisViewBase);
                }
                axisViewBase.Dispose();
            }
        }

        public void ZoomIn()
        {
            // Rounding to one decimal keeps repeated steps exact: 1 → 0.9 → … → 0.1, and 0.1 then
            // stays at 0.1.
            _zoomFactor = Math.Round(_zoomFactor - ZoomChangeFactor, 1);
            if (_zoomFactor < ZoomChangeFactor)
            {
                _zoomFactor = ZoomChangeFactor;
            }

            _sfChart.Cursor = _zoomFactor < 1 ? Cursors.Hand : Cursors.Arrow;
            Zoom(_zoomFactor);
        }

        public void ZoomOut()
        {
            // There is no upper bound: 1 → 1.1 → 1.2. The cursor is Hand only while the factor is
            // below 1.
            _zoomFactor = Math.Round(_zoomFactor + ZoomChangeFactor, 1);
            _sfChart.Cursor = _zoomFactor < 1 ? Cursors.Hand : Cursors.Arrow;
            Zoom(_zoomFactor);
        }

        private void Zoom(double zoomFactor)
        {
            if (_xAxisView != null)
            {
                _xAxisView.Zoom(zoomFactor);
            }
            if (_autoYAxis != null)
            {
                _autoYAxis.Zoom(zoomFactor);
            }
            foreach (var yAxisView in _yAxisViews)
            {
                yAxisView.Value.Zoom(zoomFactor);
            }
            CompleteZoomOnDispatcher();
        }

        public void ResetZoom()
        {
            _sfChart.Cursor = Cursors.Arrow;
            // When already unzoomed, only the cursor is reset; no axis is zoomed and the callback
            // does not fire.
            if (Math.Abs(_zoomFactor - 1) < EPSILON)
            {
                return;
            }

            _zoomFactor = 1;

            if (_xAxisView != null)
            {
                _xAxisView.Zoom(_zoomFactor);
            }

            if (_autoYAxis != null)
            {
                _autoYAxis.Zoom(_zoomFactor);
            }

            foreach (var yAxisView in _yAxisViews)
            {
                yAxisView.Value.Zoom(_zoomFactor);
            }
            CompleteZoomOnDispatcher();
        }

        private void CompleteZoomOnDispatcher()
        {
            // Queued on the dispatcher rather than run inline. The auto y-axis is skipped because
            // it has no view model to write to.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                if (_xAxisView is AxisViewWithViewModel axisViewWithViewModel)
                {
                    UpdateViewMinViewMax(axisViewWithViewModel);
                }

                foreach (var yAxisView in _yAxisViews)
                {
                    UpdateViewMinViewMax(yAxisView.Value);
                }
                _onZoomCompletionCallback.Invoke();
            }));
        }

        private void UpdateViewMinViewMax(AxisViewWithViewModel axis)
        {
            // Rounding to 14 places strips floating-point noise, e.g. 0.30000000000000004 becomes
            // 0.3.
            var min = Math.Round(axis.Axis.VisibleRange.Start, MaximumDecimalPlaces);
            var max = Math.Round(axis.Axis.VisibleRange.End, MaximumDecimalPlaces);
            axis.AxisViewModel.ViewMax = max;
            axis.AxisViewModel.ViewMin = min;
        }

        public bool IsDisposing { get; set; }

        #region private methods

        private AxisViewBase GetXAxis(IAxisViewModel axisViewModel, bool isInitializationinProgress)
        {
            // One x-axis is shared by all callers. Once it exists, the view model passed to later
            // calls is ignored. Zoom resets only when a new axis is created outside
            // initialization.
            bool zoomResetNeeded = false;
            AxisViewBase xAxisView;
            if (axisViewModel == null)
            {
                if (_xAxisView == null)
                {
                    zoomResetNeeded = !isInitializationinProgress;
                    _xAxisView = new AutoAxisView(includeAnnotationInRangeCalculation: true);
                }
            }
            else
            {
                if (_xAxisView == null)
                {
                    zoomResetNeeded = true;
                    var view = new AxisViewWithViewModel(axisViewModel);
                    view.AxisChanged += OnAxisTypeChanged;
                    view.RangeChanged += OnRangeChanged;
                    _xAxisView = view;
                }
                zoomResetNeeded = !isInitializationinProgress && zoomResetNeeded;
            }
            xAxisView = _xAxisView;

            if (zoomResetNeeded)
            {
                ResetZoom();
            }
            // PrimaryAxis is reassigned on every call, even when the existing view is reused.
            _sfChart.PrimaryAxis = xAxisView.Axis;
            return xAxisView;
        }

        private AxisViewBase GetYAxis(IAxisViewModel axisViewModel, bool initializationInProgress)
        {
            AxisViewBase yAxisView;
            bool zoomResetNeeded = false;
            if (axisViewModel == null)
            {
                if (_autoYAxis == null)
                {
                    // A newly created y-axis resets zoom, unless initialization is in progress.
                    zoomResetNeeded = true;
                    // The auto y-axis includes the annotation range, as the x-axis does.
                    _autoYAxis = new AutoAxisView(includeAnnotationInRangeCalculation: true);
                    AttachDummySeries(_autoYAxis);
                }
                yAxisView = _autoYAxis;
            }
            else
            {
                if (!_yAxisViews.ContainsKey(axisViewModel))
                {
                    zoomResetNeeded = true;
                    var view = new AxisViewWithViewModel(axisViewModel);
                    view.AxisChanged += OnAxisTypeChanged;
                    view.RangeChanged += OnRangeChanged;
                    _yAxisViews.Add(axisViewModel, view);
                    AttachDummySeries(view);
                }
                yAxisView = _yAxisViews[axisViewModel];
            }

            if (!initializationInProgress && zoomResetNeeded)
            {
                ResetZoom();
            }
            // Only the first y-axis fetched becomes SecondaryAxis; later ones do not change it.
            if (!_isSecondayAxisInitialized)
            {
                _sfChart.SecondaryAxis = yAxisView.Axis;
                _isSecondayAxisInitialized = true;
            }
            return yAxisView;
        }

        private void OnAxisTypeChanged(object sender, AxisChangedEventArgs e)
        {
            // Only AxisViewWithViewModel instances subscribe, so the cast holds. Zoom is reset
            // before the axis is swapped.
            var axisView = (AxisViewWithViewModel)sender;
            ResetZoom();
            if (axisView == _xAxisView)
            {
                _sfChart.PrimaryAxis = e.NewAxis;
                return;
            }

            // This retargets every series on the old axis, including its hidden series, before the
            // callback runs and SecondaryAxis is updated.
            foreach (var series in _sfChart.Series)
            {
                if (series is XyDataSeries xySeries && e.OldAxis == xySeries.YAxis)
                {
                    xySeries.YAxis = e.NewAxis;
                }
            }

            _yAxisTypeChangedCallback.Invoke(axisView);

            if (e.OldAxis == _sfChart.SecondaryAxis)
            {
                _sfChart.SecondaryAxis = e.NewAxis;
            }
        }

        private void OnRangeChanged(object sender, EventArgs e)
        {
            // Any range change on a view-model axis returns the zoom factor to 1.
            ResetZoom();
        }

        private void AdjustSecondaryAxisIfNecessary(AxisViewBase axisUnReferenced)
        {
            // The replacement is the first dictionary entry in enumeration order, else the auto
            // axis. With neither, SecondaryAxis is cleared and the next y-axis request sets it
            // again.
            if (axisUnReferenced.Axis == _sfChart.SecondaryAxis)
            {
                AxisViewBase newYView = null;
                if (_yAxisViews.Count > 0)
                {
                    newYView = _yAxisViews.ElementAt(0).Value;
                }
                else if (_autoYAxis != null)
                {
                    newYView = _autoYAxis;
                }
                if (newYView == null)
                {
                    _isSecondayAxisInitialized = false;
                    _sfChart.SecondaryAxis = null;
                }
                else
                {
                    _sfChart.SecondaryAxis = newYView.Axis;
                }
            }
        }

        private void Area_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only when zoomed in: ranges are copied unrounded, unlike in UpdateViewMinViewMax,
            // and the auto y-axis is skipped.
            if (_zoomFactor >= 1)
            {
                return;
            }

            if (_xAxisView is AxisViewWithViewModel axisViewWithViewModel)
            {
                axisViewWithViewModel.AxisViewModel.ViewMax = axisViewWithViewModel.Axis.VisibleRange.End;
                axisViewWithViewModel.AxisViewModel.ViewMin = axisViewWithViewModel.Axis.VisibleRange.Start;
            }
            foreach (var yView in _yAxisViews)
            {
                yView.Value.AxisViewModel.ViewMax = yView.Value.Axis.VisibleRange.End;
                yView.Value.AxisViewModel.ViewMin = yView.Value.Axis.VisibleRange.Start;
            }
            _onZoomCompletionCallback.Invoke();
        }

        private void HideDefaultAxes()
        {
            if (_sfChart.PrimaryAxis != null)
            {
                _sfChart.PrimaryAxis.ShowGridLines = false;
                _sfChart.PrimaryAxis.Visibility = Visibility.Collapsed;
            }
            if (_sfChart.SecondaryAxis != null)
            {
                _sfChart.SecondaryAxis.ShowGridLines = false;
                _sfChart.SecondaryAxis.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Attaches dummy series to the axis as ApplyRange properties works only with axis having at least one series
        /// more info: https://help.syncfusion.com/cr/wpf/Syncfusion.UI.Xaml.Charts.ChartAxis.html
        /// </summary>
        private void AttachDummySeries(AxisViewBase axisViewBase)
        {
            // The single NaN point gives the series data, so range settings take effect while
            // nothing visible is plotted. XAxis is whatever PrimaryAxis is at attach time.
            const double NAN = double.NaN;

            var dummyCollection = new System.Collections.ObjectModel.ObservableCollection<System.Windows.Point>
            {
                new System.Windows.Point(NAN, NAN)
            };

            var newSeries = new FastLineBitmapSeries()
            {
                ItemsSource = dummyCollection,
                XBindingPath = "X",
                YBindingPath = "Y",
                YAxis = axisViewBase.Axis,
                XAxis = _sfChart.PrimaryAxis,
            };
            axisViewBase.DummySeries = newSeries;
            _sfChart.Series.Add(axisViewBase.DummySeries);
        }

        private void TryRemoveSeries(XyDataSeries series)
        {
            // Any exception from removal is swallowed, so teardown continues.
            try
            {
                _sfChart.Series.Remove(series);
            }
            catch (Exception)
            { }
        }
#endregion
    }
}
