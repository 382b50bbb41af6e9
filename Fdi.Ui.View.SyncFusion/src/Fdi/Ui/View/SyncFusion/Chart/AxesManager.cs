namespace Fdi.Ui.View.SyncFusion.Chart
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Threading;
	using System.Windows.Input;
	using Syncfusion.UI.Xaml.Charts;
	using Fdi.Ui.View.SyncFusion.Common;
	using Fdi.Ui.ViewModel;

	/// <summary>
	/// Keeps one axis view for each IAxisViewModel, shared among series by reference count. Series
	/// without an axis view model share a single auto axis, which is kept apart from _axisViews.
	/// </summary>
	internal class AxesManager: IDisposable
	{
		private readonly Dispatcher _dispatcher;
		private bool _isSecondayAxisInitialized;
		private readonly SfChart _sfChart;
		private readonly Dictionary<IAxisViewModel, AxisViewWithViewModel> _axisViews = new Dictionary<IAxisViewModel, AxisViewWithViewModel>();
		private AxisViewBase _autoYAxis;
		private double _zoomFactor = 1.0;
		private const double ZoomChangeFactor = 0.1;
		private readonly Action _onZoomCompletionCallback;
		private const double EPSILON = 0.0000000001;
		private const int MaximumDecimalPlaces = 14;
		/// <summary>
		/// Hidden placeholder so the chart has a secondary axis before the first axis is requested
		/// and after the last one is released.
		/// </summary>
		private NumericalAxis _dummyAxis = new NumericalAxis() { Visibility = System.Windows.Visibility.Hidden };

		public AxesManager(SfChart sfChart, Action onZoomCompletionCallback, Dispatcher dispatcher)
		{
			_sfChart = sfChart;
			// Stays hidden until the first axis reference is added.
			_sfChart.Visibility = System.Windows.Visibility.Hidden;
			_onZoomCompletionCallback = onZoomCompletionCallback;
			_dispatcher = dispatcher;
			_sfChart.SecondaryAxis = _dummyAxis;
			_sfChart.MouseUp += Area_MouseUp;
		}

		/// <summary>
		/// Axes are views, hence they should be deterministically disposed.
		/// </summary>
		public void Dispose()
		{
			this.IsDisposing = true;
			// Views at zero count are skipped, because RemoveReference already disposes those and
			// removes them.
			foreach (var axisView in _axisViews)
			{
				if (axisView.Value.ReferenceCount != 0)
				{
					axisView.Value.AxisChanged -= OnAxisTypeChanged;
					axisView.Value.RangeChanged -= OnRangeChanged;
					axisView.Value.ReferenceCount = 0;
					axisView.Value.Dispose();
				}
			}
			_axisViews.Clear();
			if (_autoYAxis != null)
			{
				_autoYAxis.ReferenceCount = 0;
				_autoYAxis.Dispose();
			}
		}

		/// <summary>
		/// For the given IAxisViewModel, returns the corresponding AxisViewBase.
		/// </summary>
		/// <param name="axisViewModel">The axis view model.</param>
		/// <param name="initializationinProgress">If initialization is in progress</param>
		/// <returns>The corresponding AxisViewBase. Returns a new one if need be.</returns>
		public IAxisViewBase CreateAxisOrAddReference(IAxisViewModel axisViewModel, bool initializationinProgress)
		{
			AxisViewBase axisView = GetAxis(axisViewModel, initializationinProgress);
			// Each call must be matched by one RemoveReference. The view is disposed when its
			// count returns to zero.
			axisView.ReferenceCount++;
			_sfChart.Visibility = System.Windows.Visibility.Visible;
			return axisView;
		}

		/// <summary>
		/// Removes the axis view base.
		/// </summary>
		/// <param name="axisViewBase">The axis view base to remove.</param>
		public void RemoveReference(IAxisViewBase axisViewBase)
		{
			AutoAxisView autoAxisView = axisViewBase as AutoAxisView;
			// The auto axis is not in _axisViews, so it returns early and chart visibility is left
			// unchanged.
			if (autoAxisView != null && _autoYAxis != null && autoAxisView == _autoYAxis)
			{
				_autoYAxis.ReferenceCount--;
				if (_autoYAxis.ReferenceCount == 0)
				{
					_autoYAxis = null;
					// While disposing, no replacement secondary axis is picked, since every axis
					// is being torn down.
					if (!this.IsDisposing)
					{
						AdjustSecondaryAxisIfNecessary(autoAxisView);
					}
					autoAxisView.Dispose();
				}
				return;
			}
			
			AxisViewWithViewModel axisView = axisViewBase as AxisViewWithViewModel;
			if (axisView == null || !_axisViews.ContainsValue(axisView))
			{
				return;
			}

			axisView.ReferenceCount--;
			// The dictionary is keyed by view model, so the key has to be found from the view
			// before removal.
			var axisViewModel = _axisViews.FirstOrDefault(x => x.Value == axisView).Key;

			if (axisView.ReferenceCount == 0)
			{
				_axisViews.Remove(axisViewModel);
				// Runs after removal, so the released view cannot be promoted as the new secondary
				// axis.
				if (!this.IsDisposing)
				{
					AdjustSecondaryAxisIfNecessary(axisView);
				}
				axisView.AxisChanged -= OnAxisTypeChanged;
				axisView.RangeChanged -= OnRangeChanged;
				axisView.Dispose();
			}
			_sfChart.Visibility = _axisViews.Count == 0 && _autoYAxis == null ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// Zooms the in the axes.
		/// </summary>
		public void ZoomIn()
		{
			// Steps of 0.1, rounded to one decimal so repeated steps do not drift: 1.0, 0.9, ...
			// 0.1. The floor at 0.1 keeps the factor above zero. The hand cursor shows while below
			// 1.
			_zoomFactor = Math.Round(_zoomFactor - ZoomChangeFactor, 1);
			if (_zoomFactor < ZoomChangeFactor) _zoomFactor = ZoomChangeFactor;
			_sfChart.Cursor = _zoomFactor < 1 ? Cursors.Hand : Cursors.Arrow;
			Zoom(_zoomFactor);
		}

		/// <summary>
		/// Zooms the out the axes.
		/// </summary>
		public void ZoomOut()
		{
			// No upper bound; each step adds 0.1, e.g. 1.0 to 1.1.
			_zoomFactor = Math.Round(_zoomFactor + ZoomChangeFactor, 1);
			_sfChart.Cursor = _zoomFactor < 1 ? Cursors.Hand : Cursors.Arrow;
			Zoom(_zoomFactor);
		}

		/// <summary>
		/// Zooms the chart area.
		/// </summary>
		/// <param name="zoomFactor">The zoom factor.</param>
		private void Zoom(double zoomFactor)
		{
			// Resetting auto axis should be first since its range is derived and hence subject to changes after the other axis are Zoomed.
			if (_autoYAxis != null)
			{
				_autoYAxis.Zoom(zoomFactor);
			}
			foreach (var axisView in _axisViews)
			{
				axisView.Value.Zoom(zoomFactor);
			}
			CompleteZoomOnDispatcher();
		}

		/// <summary>
		/// Resets the zoom.
		/// </summary>
		public void ResetZoom()
		{
			_sfChart.Cursor = Cursors.Arrow;
			// At factor 1 nothing is re-zoomed and the completion callback is not raised, but the
			// cursor is still reset.
			if (Math.Abs(_zoomFactor - 1) < EPSILON) return;
			_zoomFactor = 1;
			if (_autoYAxis != null)
			{
				_autoYAxis.Zoom(_zoomFactor);
			}
			foreach (var axisView in _axisViews)
			{
				axisView.Value.Zoom(_zoomFactor);
			}
			CompleteZoomOnDispatcher();
		}

		/// <summary>
		/// Queued on the dispatcher, so visible ranges are read on a later pass after the zoom was
		/// applied. Only view-model axes are written back; the auto axis has no view model.
		/// </summary>
		private void CompleteZoomOnDispatcher()
		{
			_dispatcher.BeginInvoke((Action)(() =>
				{
					foreach (var axisView in _axisViews)
					{

						// Rounding off to certain decimal points as the zoom factor can give rise to an exceptionally low or large numbers or other artifacts,
						// like 13.999999999999998578915269635764810442924499511718750 or -3.2E-14
						var start = Math.Round(axisView.Value.Axis.VisibleRange.Start, MaximumDecimalPlaces);
						var end = Math.Round(axisView.Value.Axis.VisibleRange.End, MaximumDecimalPlaces);
						axisView.Value.AxisViewModel.ViewMax = end;
						axisView.Value.AxisViewModel.ViewMin = start;
					}
					this._onZoomCompletionCallback();
				}));
		}

		/// <summary>
		/// Set to true while the manager is being disposed. This will prevent
		/// some not-wanted operations.
		/// </summary>
		public bool IsDisposing { get; set; }

		/// <summary>
		/// Gets the axis.
		/// </summary>
		/// <param name="axisViewModel">The axis view model.</param>
		/// <returns>Returns the corresponding AxisView.</returns>
		private AxisViewBase GetAxis(IAxisViewModel axisViewModel, bool isInitializationinProgress)
		{
			bool axesCountHasChanged = false;
			AxisViewBase axisView;
			// A null view model selects the shared auto axis.
			if (axisViewModel == null)
			{
				if (_autoYAxis == null)
				{
					axesCountHasChanged = true;
					_autoYAxis = new AutoAxisView(false);
				}
				axisView = _autoYAxis;
			}
			else
			{
				if (!_axisViews.ContainsKey(axisViewModel))
				{
					axesCountHasChanged = true;
					var newAxisView = new AxisViewWithViewModel(axisViewModel);
					newAxisView.AxisChanged += OnAxisTypeChanged;
					newAxisView.RangeChanged += OnRangeChanged;
					_axisViews.Add(axisViewModel, newAxisView);
				}
				axisView = _axisViews[axisViewModel];
			}

			// A newly created axis changes the set of ranges, so zoom is reset, except during
			// initialization.
			if (!isInitializationinProgress && axesCountHasChanged)
			{
				ResetZoom();
			}

			// The first axis obtained replaces the placeholder as the chart's secondary axis.
			if (!_isSecondayAxisInitialized)
			{
				_sfChart.SecondaryAxis = axisView.Axis;
				_isSecondayAxisInitialized = true;
			}

			return axisView;
		}


		/// <summary>
		/// Called when axis type changes (Log to Linear or Linear to Log).Since these are new axis need to be used from graph, set it to 
		/// corresponding data series.  
		/// </summary>
		private void OnAxisTypeChanged(object sender, AxisChangedEventArgs e)
		{
			ResetZoom();
			// Only XyDataSeries bound to the old axis are moved to the new one.
			foreach (var series in _sfChart.Series)
			{
				var lineSeries = series as XyDataSeries;
				if (lineSeries != null)
				{
					if (e.OldAxis == lineSeries.YAxis)
					{
						lineSeries.YAxis = e.NewAxis;
					}
				}
			}

			if (e.OldAxis == _sfChart.SecondaryAxis)
			{
				_sfChart.SecondaryAxis = e.NewAxis;
			}
		}
		/// <summary>
		/// Any range change resets zoom to 1.
		/// </summary>
		private void OnRangeChanged(object sender, EventArgs e)
		{
			ResetZoom();
		}

		/// <summary>
		/// When the released axis is the secondary axis, the first remaining view-model axis takes
		/// over, else the auto axis. Otherwise the placeholder returns and the next GetAxis sets a
		/// new one.
		/// </summary>
		private void AdjustSecondaryAxisIfNecessary(AxisViewBase axisUnReferenced)
		{
			if (axisUnReferenced.Axis == _sfChart.SecondaryAxis)
			{
				AxisViewBase newSecondaryAxis = null;
				if (_axisViews.Count > 0)
				{
					newSecondaryAxis = _axisViews.ElementAt(0).Value;
				}
				else if (_autoYAxis != null)
				{
					newSecondaryAxis = _autoYAxis;
				}

				if (newSecondaryAxis == null)
				{
					_isSecondayAxisInitialized = false;
					_sfChart.SecondaryAxis = _dummyAxis;
					return;
				}
				_sfChart.SecondaryAxis = newSecondaryAxis.Axis;
			}
		}

		/// <summary>
		/// When the chart area is clicked while zoomed in, the visible ranges of the axes are
		/// written back to their view models.
		/// </summary>
		private void Area_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Acts only while zoomed in. Unlike CompleteZoomOnDispatcher, the ranges are written
			// unrounded.
			if (_zoomFactor >= 1) return;
			foreach (var axisView in _axisViews)
			{
				axisView.Value.AxisViewModel.ViewMax = axisView.Value.Axis.VisibleRange.End;
				axisView.Value.AxisViewModel.ViewMin = axisView.Value.Axis.VisibleRange.Start;
			}
			this._onZoomCompletionCallback();
		}
	}
}
