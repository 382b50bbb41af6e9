using Fdi.Frame;
using Fdi.Ui.ViewModel;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Fdi.Ui.View.SyncFusion.Common;

/// <summary>
/// An axis of a chart or graph as the views hold it: the chart axis it puts in the chart.
/// </summary>
internal interface IAxisViewBase
{
    RangeAxisBase Axis { get; }
}

/// <summary>
/// Base class without the ViewModel to be used as the base class for:
/// 1. AxisViewWithViewModel
/// 2. AutoAxisView
/// </summary>
internal abstract class AxisViewBase : IAxisViewBase, IDisposable
{
    public abstract RangeAxisBase Axis { get; }

    public XyDataSeries DummySeries { get; set; } // Used to override default axis

    /// <summary>
    /// The zoom factor is rounded to one decimal by both subclasses, but each treats it
    /// differently.
    /// </summary>
    public abstract void Zoom(double zoomFactor);

    public abstract int ReferenceCount { get; set; }
    public abstract void Dispose();
}

/// <summary>
/// This class is used a proxy to the ChartAxis used in the chart
/// By using this view, the ViewModel can switch between Linear and Logarithmic axis Maximum, and Minimum 
///   without retaining the maximum/minimum values of the oppososite axis.
/// Register to AxisChanged event to listen for changes when the axis type property changes
///   so that the correct axis can be built and recreated
/// </summary>
internal class AxisViewWithViewModel : AxisViewBase
{
    private IAxisViewModel _axisViewModel;
    private RangeAxisBase _axis;
    private double _zoomMultiplier; // zoom speed/amount depends on the range of the axis
    private int _referenceCount;

    /// <summary>
    /// Tolerance for comparing the rounded zoom factors against 0 and 1.
    /// </summary>
    private const double EPSILON = 1e-10;
    private const double AXIS_LABEL_FONT_SIZE = 10;
    private const string AXIS_NAME_PREFIX = "axis";
    /// <summary>
    /// Starts at 1, meaning no zoom. Zoom measures each new factor against the last one stored
    /// here.
    /// </summary>
    private double _currentZoomFactor = 1;

    public AxisViewWithViewModel(IAxisViewModel axisViewModel)
    {
        _axisViewModel = axisViewModel;
        // This subscription keeps the view reachable from the view model until Dispose removes it.
        _axisViewModel.PropertyChanged += OnAxisViewModelPropertyChanged;
        // CreateAxis reads _axisViewModel, so the view model must be assigned first.
        _axis = CreateAxis();
    }

    #region Overrides of AxisViewBase

    public override void Dispose()
    {
        _axisViewModel.PropertyChanged -= OnAxisViewModelPropertyChanged;
        // Members that read the view model, such as CreateAxis and the range branch of Zoom, must
        // not run after Dispose.
        _axisViewModel = null; // Break the reference to the view model
    }

    #endregion

    /// <summary>
    /// This event will be raised if the underlying RangeAxisBase must be changed,
    /// for example if the ChartAxisType changes from Linear to Logarithmic
    /// Make sure to detach any binding to the previous RangeAxisBase, then attach to the
    /// new RangeAxisBase
    /// </summary>
    public event EventHandler<AxisChangedEventArgs> AxisChanged;

    /// <summary>
    /// This event is raised when the min or max property of the RangeAxisBase
    /// is changed. Explicitly subscribe to this event to get notified when the 
    /// rendering the axis should be suspended (SuspendUpdates)
    /// </summary>
    public event EventHandler RangeChanged;

    public IAxisViewModel AxisViewModel => _axisViewModel;

    /// <summary>
    /// Return the ChartAxis to be used directly in the graph
    /// </summary>
    public override RangeAxisBase Axis => _axis;

    public override int ReferenceCount
    {
        get => _referenceCount;

        set => _referenceCount = value;
    }

    /// <summary>
    /// Factors below 1 go to the chart axis ZoomFactor. A return to 1 from below 1 resets that
    /// ZoomFactor. A factor of 1 or more otherwise shifts Minimum and Maximum by the change in
    /// factor times _zoomMultiplier.
    /// </summary>
    public override void Zoom(double zoomFactor)
    {
        // Example: 0.34 becomes 0.3, so that repeated steps compare equal within EPSILON.
        zoomFactor = Math.Round(zoomFactor, 1);

        // Anything that rounds to 0 is ignored and does not update _currentZoomFactor.
        if (Math.Abs(zoomFactor) < EPSILON)
        {
            return; //no zoom action needed
        }

        // Coming back to exactly 1 from a factor below 1 resets the axis ZoomFactor instead of
        // moving the range.
        if (zoomFactor < 1 || (Math.Abs(zoomFactor - 1) < EPSILON && _currentZoomFactor < 1))
        {
            _axis.ZoomFactor = zoomFactor;
        }
        else
        {
            //When the zoom factor increases from 0.3 to 0.4, we need to zoom in to have effects( <1 means zoom out)
            //so we cal: 0.4-0.3=0.1 
            var zoomDelta = Math.Round(zoomFactor - _currentZoomFactor, 1);

            //zoomChangePercentage can only be applied when the data is changed and bothe Min and Max are set non-null value
            // zoomChangePercentage is used to zoom in when the zoom factor increases, 
            // and zoom out when the zoom factor decreases
            var zoomChangePercentage = _zoomMultiplier * zoomDelta;

            // Example: going from 1.0 to 1.2 on a range of 50 gives multiplier 100 and delta 0.2,
            // so each bound moves out by 20. The casts rely on OnAxisTypeChanged having rebuilt
            // _axis for the current Linear value.
            if (_axisViewModel.Linear)
            {
                AdjustAxisMinMaxBasedOnZoomFactor((NumericalAxis)_axis, zoomChangePercentage);
            }
            else
            {
                AdjustAxisMinMaxBasedOnZoomFactor((LogarithmicAxis)_axis, zoomChangePercentage);
            }
        }

        // Stored on both paths so the next call measures its delta from this factor.
        _currentZoomFactor = zoomFactor;
    }

    #region Private members

    /// <summary>
    /// A positive change widens the range on both sides and a negative change narrows it.
    /// </summary>
    private void AdjustAxisMinMaxBasedOnZoomFactor(NumericalAxis numericalAxis, double change)
    {
        var newMinimum = numericalAxis.Minimum - change;
        var newMaximum = numericalAxis.Maximum + change;
        numericalAxis.Maximum = newMaximum;
        numericalAxis.Minimum = newMinimum;
    }

    /// <summary>
    /// Minimum never drops below 0.001 and is left alone once it is at or below 0.001. Maximum
    /// falls back to 1.0 if it would be non-positive. Unset bounds stay unset. Example: min 1, max
    /// 10, change 20 gives min 0.001 and max 30.
    /// </summary>
    private void AdjustAxisMinMaxBasedOnZoomFactor(LogarithmicAxis logarithmicAxis, double change)
    {
        var oldMinimum = logarithmicAxis.Minimum;
        var oldMaximum = logarithmicAxis.Maximum;

        var newMinimum = oldMinimum.HasValue
            ? (oldMinimum.Value <= 0.001 ? oldMinimum.Value : (oldMinimum.Value - change <= 0 ? 0.001 : oldMinimum.Value - change))
            : (double?)null;
        var newMaximum = oldMaximum.HasValue
            ? (oldMaximum.Value + change <= 0 ? 1.0 : oldMaximum.Value + change)
            : (double?)null;

        // Always change the Minimum and Maximum from the largest first then smaller
        logarithmicAxis.Maximum = newMaximum <= 0 ? 1.0 : newMaximum; // Don't set to null, because null value means it is auto ranging
        logarithmicAxis.Minimum = newMinimum <= 0 ? 0.001 : newMinimum; // Don't set to null, because null value means it is auto ranging
    }

    /// <summary>
    /// Builds a new axis from the view model's current Linear, Minimum and Maximum. On a
    /// logarithmic axis, a non-positive bound becomes null.
    /// </summary>
    private RangeAxisBase CreateAxis()
    {
        // To avoid InvalidAxisRange error when creating the axis, and then the Minimum and Maximum are 
        // going to be set. For example, when the curve/chart is created with default Minimum: 0
        var axisMaximum = GetAxisMax();
        var axisMinimum = GetAxisMin();

        RangeAxisBase axis;

        if (!_axisViewModel.Linear)
        {
            axis = new LogarithmicAxis
            {
                Maximum = axisMaximum,
                Minimum = axisMinimum,
                IncludeAnnotationRange = true,
                EdgeLabelsVisibilityMode = EdgeLabelsVisibilityMode.AlwaysVisible,
                PlotOffset = 4
            };
        }
        else
        {
            axis = new NumericalAxis
            {
                Maximum = axisMaximum,
                Minimum = axisMinimum,
                IncludeAnnotationRange = true,
                EdgeLabelsVisibilityMode = EdgeLabelsVisibilityMode.AlwaysVisible,
                PlotOffset = 4,
                RangePadding = NumericalPadding.None
            };
        }

        // The name is built from the instance hash code and formatted with the invariant culture,
        // so it doesn't depend on the UI culture.
        axis.Name = $"{AXIS_NAME_PREFIX}{axis.GetHashCode().ToString(System.Globalization.CultureInfo.InvariantCulture)}";
        // Lets code that holds only the chart axis reach this view.
        axis.Tag = this;
        axis.FontSize = AXIS_LABEL_FONT_SIZE;
        axis.ShowGridLines = false;

        // The header follows AxisLabel through this binding, so label changes don't require
        // rebuilding the axis.
        var binding = new Binding
        {
            Source = _axisViewModel,
            Path = new PropertyPath(nameof(IAxisViewModel.AxisLabel))
        };
        axis.SetBinding(ChartAxis.HeaderProperty, binding);

        // The tooltip shows the view model. CustomToolTip hides it when Label and Help are both
        // empty.
        axis.ToolTip = new CustomToolTip { Content = _axisViewModel };

        // The zoom step is recomputed from the range on every rebuild.
        CalculateZoomMultiplier();

        return axis;
    }

    private void OnAxisViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var propertyName = e.PropertyName;

        if (propertyName == nameof(IAxisViewModel.Linear))
        {
            OnAxisTypeChanged();
        }

        if (propertyName == nameof(IAxisViewModel.Maximum) || propertyName == nameof(IAxisViewModel.Minimum))
        {
            OnRangeChanged();
        }
    }

    /// <summary>
    /// If the AxisViewModel's Linear property is changed::
    /// 1. Create a new RangeAxisBase
    /// 2. Notify the consumer of the old RangeAxisBase and the new RangeAxisBase
    /// </summary>
    private void OnAxisTypeChanged()
    {
        // True when the axis kind disagrees with Linear. A Linear notification without a real
        // change does nothing.
        if (_axis is NumericalAxis ^ _axisViewModel.Linear)
        {
            var oldAxis = _axis;
            _axis = CreateAxis();

            // Subscribers must move their bindings and series from OldAxis to NewAxis. The old
            // axis is not disposed here.
            if (AxisChanged != null)
            {
                var eventArgs = new AxisChangedEventArgs(oldAxis, _axis);
                AxisChanged(this, eventArgs);
            }
        }
    }

    /// <summary>
    /// If the AxisViewModel's Maximum or Minimum property is changed:
    /// Update the underlying ChartAxis with the new Maximum and the correct Minimum value
    /// </summary>
    private void OnRangeChanged()
    {
        // Skipped while the axis kind disagrees with Linear, since the casts below would fail. A
        // rebuilt axis reads the range in CreateAxis.
        if (_axis is NumericalAxis ^ _axisViewModel.Linear)
        {
            return;
        }

        var maxValue = _axisViewModel.Maximum;
        var minValue = _axisViewModel.Minimum;

        // An inverted range is logged and ignored. The axis keeps its bounds and RangeChanged is
        // not raised.
        if (maxValue < minValue)
        {
            _axisViewModel.Trace(TraceEventTypes.Warning, "Axis Maximum can't be less than Minimum. AxisName:{0} Maximum:{1} Minimum:{2}", _axisViewModel.Name, _axisViewModel.Maximum, _axisViewModel.Minimum);
            return;
        }

        // Raised before the new bounds are assigned, so listeners can suspend rendering first.
        if (RangeChanged != null)
        {
            RangeChanged(this, EventArgs.Empty); // signal to suspend the axis renderring
        }

        var axisMaximum = GetAxisMax();
        var axisMinimum = GetAxisMin();

        if (_axisViewModel.Linear)
        {
            ((NumericalAxis)_axis).Maximum = axisMaximum;
            ((NumericalAxis)_axis).Minimum = axisMinimum;
        }
        else
        {
            ((LogarithmicAxis)_axis).Maximum = axisMaximum;
            ((LogarithmicAxis)_axis).Minimum = axisMinimum;
        }

        CalculateZoomMultiplier();
    }

    /// <summary>
    /// A linear axis gets the value unchanged. A logarithmic axis gets null for values at or below
    /// 0, with a warning traced.
    /// </summary>
    private double? GetAxisMax()
    {
        var axisMaximum = _axisViewModel.Maximum;

        if (_axisViewModel.Linear)
        {
            return axisMaximum;
        }

        if (axisMaximum <= 0)
        {
            _axisViewModel.Trace(TraceEventTypes.Warning, "Maximum value for logarithmic axis must be greater than 0. AxisName:{0}, Actual value:{1}", _axisViewModel.Name, axisMaximum);
            return null;
        }

        return axisMaximum;
    }

    private double? GetAxisMin()
    {
        var axisMinimum = _axisViewModel.Minimum;

        if (_axisViewModel.Linear)
        {
            return axisMinimum;
        }

        if (axisMinimum <= 0)
        {
            _axisViewModel.Trace(TraceEventTypes.Warning, "Minimum value for logarithmic axis must be greater than 0. AxisName:{0}, Actual value:{1}", _axisViewModel.Name, axisMinimum);
            return null;
        }

        return axisMinimum;
    }

    /// <summary>
    /// Examples: min 0 and max 1000 give 1000. Min 1 and max 10 give 100, because of the floor. If
    /// either bound is unset, the value falls back to 10.
    /// </summary>
    private void CalculateZoomMultiplier()
    {
        var max = GetAxisMax();
        var min = GetAxisMin();

        if (!min.HasValue || !max.HasValue)
        {
            _zoomMultiplier = AXIS_LABEL_FONT_SIZE;
        }
        else
        {
            var range = max.Value - min.Value;
            _zoomMultiplier = range < 100 ? 100 : range;
        }
    }
    #endregion
}

/// <summary>
/// AutoAxisView is used as axis for multiple series when zooming is allowed
///   Renamed from XAxisView
/// </summary>
internal class AutoAxisView : AxisViewBase
{
    private RangeAxisBase _axis;
    private int _referenceCount;
    private const double AXIS_LABEL_FONT_SIZE = 10;

    /// <summary>
    /// IncludeAnnotationRange is set only when requested. Otherwise it keeps the axis default.
    /// </summary>
    public AutoAxisView(bool includeAnnotationInRangeCalculation)
    {
        var axis = new NumericalAxis
        {
            ShowGridLines = false,
            FontSize = AXIS_LABEL_FONT_SIZE,
            RangePadding = NumericalPadding.None,
            EdgeLabelsVisibilityMode = EdgeLabelsVisibilityMode.AlwaysVisible,
            PlotOffset = 4
        };

        if (includeAnnotationInRangeCalculation)
        { axis.IncludeAnnotationRange = true; }

        _axis = axis;
    }

    public override void Dispose()
    {
        // After this, Axis returns null and Zoom would throw.
        _axis = null; // Break the reference to the axis
    }

    public override RangeAxisBase Axis => _axis;

    /// <summary>
    /// The count is not clamped, so more removals than additions make it negative.
    /// </summary>
    public void AddReference()
    {
        _referenceCount++;
    }

    public void RemoveReference()
    {
        _referenceCount--;
    }

    public override int ReferenceCount
    {
        get => _referenceCount;

        set => _referenceCount = value;
    }

    /// <summary>
    /// This axis is used by FFT graph, should not pull closer, so the zoom code has been disabled
    /// </summary>
    /// <param name="zoomFactor">>1 means zoom out, <1 means zoom in</param>
    public override void Zoom(double zoomFactor)
    {
        zoomFactor = Math.Round(zoomFactor, 1);
        // Example: 1.04 rounds to 1.0 and is applied, while 1.06 rounds to 1.1 and is ignored.
        if (zoomFactor > 1)
        {
            return;
        }

        Axis.ZoomFactor = zoomFactor;
    }
}
