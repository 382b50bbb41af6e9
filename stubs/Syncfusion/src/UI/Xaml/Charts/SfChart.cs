// Stands in for Syncfusion.UI.Xaml.Charts (Syncfusion SfChart for WPF; commercial, not served on NuGet): the chart
// control, its axes, series, annotations, legend and zoom/pan behaviour with the members 035's ChartView and
// GraphView set and read. Plain WPF controls that hold those values; they draw no chart.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>A range of axis values from Start to End.</summary>
    public struct DoubleRange
    {
        public DoubleRange(double start, double end)
        {
            Start = Math.Min(start, end);
            End = Math.Max(start, end);
        }

        public double Start { get; }

        public double End { get; }
    }

    public enum EdgeLabelsDrawingMode { Center, Shift, Fit, Hide }

    public enum EdgeLabelsVisibilityMode { Default, AlwaysVisible, Visible }

    public enum NumericalPadding { Auto, None, Round, Normal, Additional }

    public enum CoordinateUnit { Pixel, Axis }

    public enum ChartDock { Bottom, Top, Left, Right, Floating }

    public enum ChartAlignment { Near, Far, Center, Auto }

    /// <summary>The chart: its axes, its series, its annotations, its legend and its behaviours.</summary>
    public class SfChart : Control
    {
        public static readonly DependencyProperty PrimaryAxisProperty =
            DependencyProperty.Register(nameof(PrimaryAxis), typeof(ChartAxisBase2D), typeof(SfChart));

        public static readonly DependencyProperty SecondaryAxisProperty =
            DependencyProperty.Register(nameof(SecondaryAxis), typeof(RangeAxisBase), typeof(SfChart));

        public static readonly DependencyProperty LegendProperty =
            DependencyProperty.Register(nameof(Legend), typeof(object), typeof(SfChart));

        public ChartAxisBase2D PrimaryAxis
        {
            get => (ChartAxisBase2D)GetValue(PrimaryAxisProperty);
            set => SetValue(PrimaryAxisProperty, value);
        }

        public RangeAxisBase SecondaryAxis
        {
            get => (RangeAxisBase)GetValue(SecondaryAxisProperty);
            set => SetValue(SecondaryAxisProperty, value);
        }

        public object Legend
        {
            get => GetValue(LegendProperty);
            set => SetValue(LegendProperty, value);
        }

        /// <summary>
        /// This stub gives Series, Behaviors and Annotations only a getter over a fixed collection,
        /// so XAML can add items to them but code cannot replace them; in Syncfusion's SfChart
        /// these are settable properties.
        /// </summary>
        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();

        public ChartBehaviorsCollection Behaviors { get; } = new ChartBehaviorsCollection();

        public AnnotationCollection Annotations { get; } = new AnnotationCollection();
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class ChartBehaviorsCollection : ObservableCollection<ChartBehavior>
    {
    }

    public class AnnotationCollection : ObservableCollection<Annotation>
    {
    }

    public class ChartStripLines : ObservableCollection<ChartStripLine>
    {
    }

    /// <summary>The legend beside the chart.</summary>
    public class ChartLegend : ItemsControl
    {
        public ChartDock DockPosition { get; set; }
    }

    /// <summary>A band or line drawn across the plot area at Start.</summary>
    public class ChartStripLine : ContentControl
    {
        public double Start { get; set; }

        public bool IsPixelWidth { get; set; }

        public double LabelAngle { get; set; }

        public string Label { get; set; }

        public VerticalAlignment LabelVerticalAlignment { get; set; }
    }

    /// <summary>What ActualRangeChanged reports: the range the axis now shows.</summary>
    public class ActualRangeChangedEventArgs : EventArgs
    {
        public object ActualMaximum { get; }

        public object VisibleMinimum { get; set; }

        public bool IsScrolling { get; }
    }

    /// <summary>An axis: header, labels, grid lines, strip lines and the range it shows.</summary>
    public abstract class ChartAxis : Control
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ChartAxis));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public bool ShowGridLines { get; set; } = true;

        public string LabelFormat { get; set; }

        public double LabelRotationAngle { get; set; }

        public double Origin { get; set; }

        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get; set; }

        public EdgeLabelsVisibilityMode EdgeLabelsVisibilityMode { get; set; }

        public ChartStripLines StripLines { get; } = new ChartStripLines();

        /// <summary>The range shown now; the stand-in lays out no axis, so it stays empty and ActualRangeChanged is not raised.</summary>
        public DoubleRange VisibleRange { get; }

        public event EventHandler<ActualRangeChangedEventArgs> ActualRangeChanged;
    }

    public abstract class ChartAxisBase2D : ChartAxis
    {
        public static readonly DependencyProperty ZoomFactorProperty =
            DependencyProperty.Register(nameof(ZoomFactor), typeof(double), typeof(ChartAxisBase2D), new PropertyMetadata(1d));

        /// <summary>The share of the range shown, 1 = all.</summary>
        public double ZoomFactor
        {
            get => (double)GetValue(ZoomFactorProperty);
            set => SetValue(ZoomFactorProperty, value);
        }

        public bool IncludeAnnotationRange { get; set; }

        public double PlotOffset { get; set; }
    }

    public abstract class RangeAxisBase : ChartAxisBase2D
    {
    }

    public class NumericalAxis : RangeAxisBase
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public NumericalPadding RangePadding { get; set; }
    }

    public class LogarithmicAxis : RangeAxisBase
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public double LogarithmicBase { get; set; } = 10;
    }

    public class DateTimeAxis : RangeAxisBase
    {
        public DateTime? Minimum { get; set; }

        public DateTime? Maximum { get; set; }

        public bool EnableScrollBar { get; set; }

        public bool EnableScrollBarResizing { get; set; }
    }

    public class CategoryAxis : ChartAxisBase2D
    {
    }

    /// <summary>A series: its items, the paths of its x and y values, its look and its axes.</summary>
    public abstract class ChartSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(ChartSeries));

        public static readonly DependencyProperty IsSeriesVisibleProperty =
            DependencyProperty.Register(nameof(IsSeriesVisible), typeof(bool), typeof(ChartSeries), new PropertyMetadata(true));

        public static readonly DependencyProperty InteriorProperty =
            DependencyProperty.Register(nameof(Interior), typeof(Brush), typeof(ChartSeries));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(ChartSeries), new PropertyMetadata(1d));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public bool IsSeriesVisible
        {
            get => (bool)GetValue(IsSeriesVisibleProperty);
            set => SetValue(IsSeriesVisibleProperty, value);
        }

        public Brush Interior
        {
            get => (Brush)GetValue(InteriorProperty);
            set => SetValue(InteriorProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public bool ShowTooltip { get; set; }

        public bool ShowEmptyPoints { get; set; }

        public bool ListenPropertyChange { get; set; }
    }

    public abstract class XyDataSeries : ChartSeries
    {
        public string XBindingPath { get; set; }

        public string YBindingPath { get; set; }

        public ChartAxisBase2D XAxis { get; set; }

        public RangeAxisBase YAxis { get; set; }

        public DoubleCollection StrokeDashArray { get; set; }
    }

    public class FastLineBitmapSeries : XyDataSeries
    {
    }

    public class FastScatterBitmapSeries : XyDataSeries
    {
    }

    /// <summary>What the chart does with the mouse.</summary>
    public abstract class ChartBehavior : DependencyObject
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public static readonly DependencyProperty EnablePanningProperty =
            DependencyProperty.Register(nameof(EnablePanning), typeof(bool), typeof(ChartZoomPanBehavior), new PropertyMetadata(true));

        public static readonly DependencyProperty EnablePinchZoomingProperty =
            DependencyProperty.Register(nameof(EnablePinchZooming), typeof(bool), typeof(ChartZoomPanBehavior), new PropertyMetadata(true));

        public bool EnablePanning
        {
            get => (bool)GetValue(EnablePanningProperty);
            set => SetValue(EnablePanningProperty, value);
        }

        public bool EnablePinchZooming
        {
            get => (bool)GetValue(EnablePinchZoomingProperty);
            set => SetValue(EnablePinchZoomingProperty, value);
        }

        /// <summary>
        /// Without an initializer this is false until set, unlike Syncfusion's
        /// ChartZoomPanBehavior, where mouse-wheel zooming is on by default (true), as
        /// EnablePanning and EnablePinchZooming are here.
        /// </summary>
        public bool EnableMouseWheelZooming { get; set; }

        public bool EnableSelectionZooming { get; set; }
    }

    /// <summary>A mark on the plot area, placed by axis values (CoordinateUnit.Axis) or pixels.</summary>
    public abstract class Annotation : DependencyObject
    {
        public CoordinateUnit CoordinateUnit { get; set; }

        public bool CanDrag { get; set; }

        public bool CanResize { get; set; }

        public string XAxisName { get; set; }

        public string YAxisName { get; set; }

        public object X1 { get; set; }

        public object Y1 { get; set; }
    }

    public abstract class LineAnnotation : Annotation
    {
        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; } = 1;

        public DoubleCollection StrokeDashArray { get; set; }
    }

    public class VerticalLineAnnotation : LineAnnotation
    {
    }

    public class HorizontalLineAnnotation : LineAnnotation
    {
    }
}
