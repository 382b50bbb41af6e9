// Stands in for Syncfusion.Windows.Chart (the older Syncfusion Chart for WPF; commercial, not served on NuGet): the
// chart with its areas, series, axes and strip lines, with the members 035's BarChartView and its converters set
// and read. Plain WPF controls that hold those values; they draw no chart.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.Windows.Chart
{
    public enum ChartTypes { Bar, Column, Line, Scatter }

    public enum ChartValueType { Double, Category, DateTime, Logarithmic }

    public enum ChartColorPalette { Default, Metro, Custom }

    public enum ChartLabelIntersectAction { None, Hide, MultipleRows, Trim, Wrap }

    public enum LogarithmicType { Number, Power }

    public enum EdgeLabelsDrawingMode { Center, Shift, Fit }

    public enum ChartAlignment { Near, Far, Center }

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

    /// <summary>The chart: a list of areas, each with its axes and series.</summary>
    public class Chart : Control, IDisposable
    {
        public ObservableCollection<ChartArea> Areas { get; } = new ObservableCollection<ChartArea>();

        public void Dispose()
        {
            foreach (var area in Areas)
            {
                area.Dispose();
            }

            Areas.Clear();
        }
    }

    /// <summary>One plot area: a primary (x) and a secondary (y) axis and the series drawn against them.</summary>
    public class ChartArea : Control, IDisposable
    {
        private ChartAxis _primaryAxis = new ChartAxis();
        private ChartAxis _secondaryAxis = new ChartAxis();

        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        public ChartAxis PrimaryAxis
        {
            get => _primaryAxis;
            set => _primaryAxis = value;
        }

        public ChartAxis SecondaryAxis
        {
            get => _secondaryAxis;
            set => _secondaryAxis = value;
        }

        public object GridHeader { get; set; }

        public HorizontalAlignment GridHeaderAlignment { get; set; }

        public void Dispose()
        {
            foreach (var series in Series)
            {
                series.Dispose();
            }

            Series.Clear();
        }
    }

    /// <summary>An axis: header, value type, range and the strip lines across it.</summary>
    public class ChartAxis : DependencyObject, IDisposable
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ChartAxis));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public ChartAlignment HeaderAlignment { get; set; }

        public ChartValueType ValueType { get; set; }

        public bool IsAutoSetRange { get; set; } = true;

        public DoubleRange Range { get; set; }

        public DoubleRange LogarithmicRange { get; set; }

        public double LogarithmicBase { get; set; } = 10;

        public LogarithmicType LabelLogarithmicFormat { get; set; }

        public double Origin { get; set; }

        public Visibility AxisVisibility { get; set; }

        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get; set; }

        public ChartLabelIntersectAction IntersectAction { get; set; }

        public DataTemplate LabelTemplate { get; set; }

        public double LabelWidth { get; set; }

        public ObservableCollection<ChartStripLine> StripLines { get; } = new ObservableCollection<ChartStripLine>();

        public void Dispose()
        {
            StripLines.Clear();
        }
    }

    /// <summary>A line or band across an axis at Start.</summary>
    public class ChartStripLine : DependencyObject, IDisposable
    {
        public double Start { get; set; }

        public double Width { get; set; }

        public bool IsPixelWidth { get; set; }

        public bool StartFromAxis { get; set; }

        public double Offset { get; set; }

        public Brush Interior { get; set; }

        public Brush Background { get; set; }

        public Brush BorderBrush { get; set; }

        public Thickness BorderThickness { get; set; }

        public string Label { get; set; }

        public double LabelAngle { get; set; }

        public VerticalAlignment LabelVerticalAlignment { get; set; }

        public void Dispose()
        {
        }
    }

    /// <summary>A series: the data source, the paths of the x and y values and the look of its segments.</summary>
    public class ChartSeries : DependencyObject, IDisposable
    {
        public IEnumerable DataSource { get; set; }

        public string BindingPathX { get; set; }

        public string[] BindingPathsY { get; set; }

        public ChartTypes Type { get; set; }

        public DataTemplate Template { get; set; }

        public ChartColorPalette Palette { get; set; }

        public ChartColorPalette StrokePalette { get; set; }

        public Brush[] CustomPalette { get; set; }

        public Brush[] CustomStrokePalette { get; set; }

        public bool ColorEach { get; set; }

        public ChartAxis XAxis { get; set; }

        public ChartAxis YAxis { get; set; }

        /// <summary>Asks for a redraw; the stand-in draws nothing.</summary>
        public void Invalidate()
        {
        }

        public void Dispose()
        {
            DataSource = null;
        }
    }

    /// <summary>A point of a series: its index in the data source.</summary>
    public class ChartPoint
    {
        public ChartPoint(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }

    /// <summary>The drawn part of one or more points of a series (a bar, a column).</summary>
    public class ChartSegment : DependencyObject
    {
        public ChartSegment(ChartSeries series, IList<ChartPoint> correspondingPoints)
        {
            Series = series;
            CorrespondingPoints = correspondingPoints;
        }

        public ChartSeries Series { get; }

        public IList<ChartPoint> CorrespondingPoints { get; }
    }

    /// <summary>A label on an axis at Position (the item index on a category axis).</summary>
    public class ChartAxisLabel : DependencyObject
    {
        public ChartAxisLabel(double position, object content)
        {
            Position = position;
            Content = content;
        }

        public double Position { get; }

        public object Content { get; }
    }
}
