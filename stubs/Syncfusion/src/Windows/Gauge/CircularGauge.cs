// Stands in for Syncfusion.Windows.Gauge (Syncfusion CircularGauge for WPF; commercial, not served on NuGet): the
// gauge with its scale, pointers, ranges, ticks, cap and custom labels, with the members 035's GaugeView sets and
// reads. Plain WPF controls that hold those values; they draw no gauge.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.Windows.Gauge
{
    public enum TickStyle { Major, Minor }

    public enum PointerNeedleType { SingleNeedle, DoubleNeedle }

    public enum NeedleStyle { SlimNeedle, WideNeedle }

    public enum ScalePlacement { Inside, Outside, Cross }

    /// <summary>The round gauge: its scales and the labels drawn on it.</summary>
    public class CircularGauge : Control
    {
        public ObservableCollection<CircularScale> Scales { get; } = new ObservableCollection<CircularScale>();

        public ObservableCollection<CircularCustomLabel> CustomLabels { get; } = new ObservableCollection<CircularCustomLabel>();

        public bool SizeToContainer { get; set; }

        /// <summary>Half the smaller side of the gauge as laid out.</summary>
        public double Radius => Math.Min(ActualWidth, ActualHeight) / 2;
    }

    /// <summary>A scale from Minimum to Maximum swept over an arc, with its ticks, pointers and ranges.</summary>
    public class CircularScale : Control
    {
        public static readonly DependencyProperty MajorIntervalValueProperty =
            DependencyProperty.Register(nameof(MajorIntervalValue), typeof(double), typeof(CircularScale),
                new PropertyMetadata(10d, OnMajorIntervalValueChanged));

        public double MajorIntervalValue
        {
            get => (double)GetValue(MajorIntervalValueProperty);
            set => SetValue(MajorIntervalValueProperty, value);
        }

        public event EventHandler MajorIntervalValueChanged;

        public double MinorIntervalValue { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; } = 100;

        public bool IsLogarithmic { get; set; }

        public double StartAngle { get; set; }

        public double GapSweepAngle { get; set; }

        public double ScaleBarSize { get; set; }

        public double Radius { get; set; }

        public PointerCap PointerCap { get; set; }

        public ObservableCollection<CircularPointer> Pointers { get; } = new ObservableCollection<CircularPointer>();

        public ObservableCollection<CircularRange> Ranges { get; } = new ObservableCollection<CircularRange>();

        public ObservableCollection<CircularTickBase> Ticks { get; } = new ObservableCollection<CircularTickBase>();

        private static void OnMajorIntervalValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scale = (CircularScale)d;
            scale.MajorIntervalValueChanged?.Invoke(scale, EventArgs.Empty);
        }
    }

    /// <summary>A needle that points at Value.</summary>
    public class CircularPointer : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(CircularPointer), new PropertyMetadata(0d));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public PointerNeedleType PointerNeedleType { get; set; }

        public NeedleStyle NeedleStyle { get; set; }

        public ScalePlacement PointerPlacement { get; set; }

        public Brush BackgroundBrush { get; set; }

        public new Brush BorderBrush { get; set; }

        public double BorderWidth { get; set; }

        public double PointerWidth { get; set; }

        public double PointerLength { get; set; }
    }

    /// <summary>A coloured band of the scale.</summary>
    public abstract class RangeBase : Control
    {
        public double StartValue { get; set; }

        public double EndValue { get; set; }

        public Brush BackgroundBrush { get; set; }

        public new Brush BorderBrush { get; set; }
    }

    public class CircularRange : RangeBase
    {
    }

    /// <summary>The marks along the scale, major or minor.</summary>
    public abstract class CircularTickBase : Control
    {
        public TickStyle TickStyle { get; set; }
    }

    public class CircularMarkTick : CircularTickBase
    {
    }

    /// <summary>The numbers along the scale, formatted with NumberFormatInfo.</summary>
    public class CircularLabelTick : CircularTickBase
    {
        public NumberFormatInfo NumberFormatInfo { get; set; }
    }

    /// <summary>The disc at the pointers' centre.</summary>
    public class PointerCap : Control
    {
        public double PointerCapRadius { get; set; }
    }

    /// <summary>A text placed on the gauge at Location.</summary>
    public class CircularCustomLabel : Control
    {
        public string LabelValue { get; set; }

        public Brush BackgroundBrush { get; set; }

        public Point Location { get; set; }
    }
}
