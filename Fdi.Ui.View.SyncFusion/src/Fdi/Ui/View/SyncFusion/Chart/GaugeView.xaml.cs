/*
 * Shows a chart view model's sources as circular gauges. Sources are grouped by vertical axis,
 * each group gets its own gauge, and a source with no axis always gets a gauge of its own. Data
 * sources become needle pointers and limit sources become coloured ranges, each fed by a binding
 * to a legend item. Attached value properties react to value changes by widening scales that have
 * no fixed axis and by recomputing band start and end values. Each ChartUpdated event tears down
 * the previous gauges and legend and builds them again. The band layout mode and the line-type
 * list are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Fdi.Ui.DataModel;
using Fdi.Ui.View.SyncFusion.Common;
using Fdi.Ui.ViewModel;
using Syncfusion.Windows.Gauge;
using Syncfusion.Windows.Shared;

namespace Fdi.Ui.View.SyncFusion.Chart
{
    public partial class GaugeView : ContentControl, IDisposable
    {
        /// <summary>
        /// Each style property's change callback restyles the matching parts of gauges that already
        /// exist, through OnStyleChanged. Gauges built later read the property directly in the
        /// Create/Build methods and fall back to a named resource when the property is unset or
        /// targets another type.
        /// </summary>
        public static readonly DependencyProperty CircularGaugeStyleProperty = DependencyProperty.Register(nameof(CircularGaugeStyle), typeof(Style), typeof(GaugeView), new UIPropertyMetadata(OnCicularGaugeStyleChanged));

		public static readonly DependencyProperty PointerCapStyleProperty = DependencyProperty.Register(nameof(PointerCapStyle), typeof(Style), typeof(GaugeView), new UIPropertyMetadata(OnPointerCapStyleChanged));

		public static readonly DependencyProperty CircularPointerStyleProperty = DependencyProperty.Register(nameof(CircularPointerStyle), typeof(Style), typeof(GaugeView), new UIPropertyMetadata(OnCicularPointerStyleChanged));

		public static readonly DependencyProperty CircularRangeStyleProperty = DependencyProperty.Register(nameof(CircularRangeStyle), typeof(Style), typeof(GaugeView), new UIPropertyMetadata(OnCicularRangeStyleChanged));

		public static readonly DependencyProperty CircularScaleStyleProperty = DependencyProperty.Register(nameof(CircularScaleStyle), typeof(Style), typeof(GaugeView), new UIPropertyMetadata(OnCicularScaleStyleChanged));

		public static readonly DependencyProperty MinorCircularMarkTickStyleProperty = DependencyProperty.Register(nameof(MinorCircularMarkTickStyle), typeof(Style), typeof(GaugeView), new UIPropertyMetadata(OnMinorCircularMarkTickStyleChanged));

		public static readonly DependencyProperty MajorCircularMarkTickStyleProperty = DependencyProperty.Register(nameof(MajorCircularMarkTickStyle), typeof(Style), typeof(GaugeView), new UIPropertyMetadata(OnMajorCircularMarkTickStyleChanged));

		public static readonly DependencyProperty CircularLabelTickStyleProperty = DependencyProperty.Register(nameof(CircularLabelTickStyle), typeof(Style), typeof(GaugeView), new UIPropertyMetadata(OnCircularLabelTickStyleChanged));
        
		/// <summary>
		/// The wrappers only call GetValue/SetValue, so setting a style from XAML or from code goes
		/// through the same change callback.
		/// </summary>
		public Style CircularGaugeStyle
		{
			get { return (Style)GetValue(CircularGaugeStyleProperty); }
			set { SetValue(CircularGaugeStyleProperty, value); }
		}

		public Style PointerCapStyle
		{
			get { return (Style)GetValue(PointerCapStyleProperty); }
			set { SetValue(PointerCapStyleProperty, value); }
		}

		public Style CircularPointerStyle
		{
			get { return (Style)GetValue(CircularPointerStyleProperty); }
			set { SetValue(CircularPointerStyleProperty, value); }
		}

		public Style CircularRangeStyle
		{
			get { return (Style)GetValue(CircularRangeStyleProperty); }
			set { SetValue(CircularRangeStyleProperty, value); }
		}

		public Style CircularScaleStyle
		{
			get { return (Style)GetValue(CircularScaleStyleProperty); }
			set { SetValue(CircularScaleStyleProperty, value); }
		}

		public Style MinorCircularMarkTickStyle
		{
			get { return (Style)GetValue(MinorCircularMarkTickStyleProperty); }
			set { SetValue(MinorCircularMarkTickStyleProperty, value); }
		}

		public Style MajorCircularMarkTickStyle
		{
			get { return (Style)GetValue(MajorCircularMarkTickStyleProperty); }
			set { SetValue(MajorCircularMarkTickStyleProperty, value); }
		}

		public Style CircularLabelTickStyle
		{
			get { return (Style)GetValue(CircularLabelTickStyleProperty); }
			set { SetValue(CircularLabelTickStyleProperty, value); }
		}

        /// <summary>
        /// This one restyles the gauge itself, while every other callback reaches into the gauge's
        /// single scale.
        /// </summary>
        private static void OnCicularGaugeStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            OnStyleChanged<CircularGauge>(sender, args, (gauge, style) => { gauge.Style = style; });
        }

		private static void OnPointerCapStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			OnStyleChanged<PointerCap>(sender, args, (gauge, style) => 
			{ 
				// Every callback skips gauges that do not have exactly one scale.
				// CreateGaugeControl adds exactly one, so only gauges built elsewhere are left
				// untouched.
				if (gauge.Scales == null || gauge.Scales.Count != 1  || gauge.Scales[0].PointerCap == null)
				{
					return;
				}
				gauge.Scales[0].PointerCap.Style = style; 
			});
		}

        private static void OnCicularPointerStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
			OnStyleChanged<CircularPointer>(sender, args, (gauge, style) => 
			{
				if (gauge.Scales == null || gauge.Scales.Count != 1)					
				{
					return;
				}
				var pointers = gauge.Scales[0].Pointers;
				if (pointers == null)
				{
					return;
				}
				foreach (var pointer in pointers)
				{
					pointer.Style = style;
				}
			});
        }

		private static void OnCicularRangeStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			OnStyleChanged<CircularRange>(sender, args, (gauge, style) => 
			{
				if (gauge.Scales == null || gauge.Scales.Count != 1)
				{
					return;
				}
				var ranges = gauge.Scales[0].Ranges;
				if (ranges == null)
				{
					return;
				}
				foreach (var range in ranges)
				{
					range.Style = style;
				}
			});
		}

		private static void OnCicularScaleStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			OnStyleChanged<CircularScale>(sender, args, (gauge, style) => 
			{
				if (gauge.Scales == null || gauge.Scales.Count != 1)
				{
					return;
				}
				gauge.Scales[0].Style = style; 
			});
		}

		private static void OnMinorCircularMarkTickStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			OnStyleChanged<CircularMarkTick>(sender, args, (gauge, style) => 
			{
				if (gauge.Scales == null || gauge.Scales.Count != 1)
				{
					return;
				}
				var ticks = gauge.Scales[0].Ticks;
				if (ticks == null)
				{
					return;
				}
				foreach (var minor in ticks)
				{
					// The minor mark tick, the major mark tick and the label tick all share Ticks,
					// so the type test together with TickStyle picks out only the minor mark tick.
					if ((minor is CircularMarkTick) && (minor.TickStyle == TickStyle.Minor))
					{
						var tick = minor as CircularMarkTick;
						tick.Style = style;
					}
				}		
			});
		}

		private static void OnMajorCircularMarkTickStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			OnStyleChanged<CircularMarkTick>(sender, args, (gauge, style) => 
			{
				if (gauge.Scales == null || gauge.Scales.Count != 1)
				{
					return;
				}
				var ticks = gauge.Scales[0].Ticks;
				if (ticks == null)
				{
					return;
				}
				foreach (var major in ticks)
				{
					// Same walk as the minor case, but it selects the mark tick that
					// InitializeScaleTicks created with TickStyle.Major.
					if ((major is CircularMarkTick) && (major.TickStyle == TickStyle.Major))
					{
						var tick = major as CircularMarkTick;
						tick.Style = style;
					}
				}		
			});
		}

		private static void OnCircularLabelTickStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			OnStyleChanged<CircularLabelTick>(sender, args, (gauge, style) => 
			{
				if (gauge.Scales == null || gauge.Scales.Count != 1)
				{
					return;
				}
				var ticks = gauge.Scales[0].Ticks;
				if (ticks == null)
				{
					return;
				}
				foreach (var major in ticks)
				{
					// The label tick is created with TickStyle.Major, so the style lands on it
					// without touching the major mark tick, which has a different type.
					if ((major is CircularLabelTick) && (major.TickStyle == TickStyle.Major))
					{
						var label = major as CircularLabelTick;
						label.Style = style;
					}
				}		
			});
		}

        private static void OnStyleChanged<T>(DependencyObject sender, DependencyPropertyChangedEventArgs args, Action<CircularGauge, Style> action)
		{
            // Clearing the property gives a null new value, and that returns here like a style for
            // another type does. Existing parts keep whatever style they have; a resource default
            // is not put back.
            if (!(args.NewValue is Style style) || style.TargetType != typeof(T))
            {
                return;
            }
            var gaugeView = sender as GaugeView;
            if (gaugeView == null || gaugeView.GaugesPlaceHolder == null || gaugeView.GaugesPlaceHolder.Children == null)
            {
                return;
            }
            // Gauges are found by walking the layout built in InitializeChart, where each Grid
            // panel holds a header and one CircularGauge. Before the first ChartUpdated there are
            // no panels, so the loop does nothing.
            foreach (var grid in gaugeView.GaugesPlaceHolder.Children.OfType<Grid>())
            {
                if (grid.Children == null)
                {
                    continue;
                }
                foreach (var gauge in grid.Children.OfType<CircularGauge>())
                {
                    action(gauge, style);
                }
            }
        }

		static GaugeView()
        {
            // Points the default style key at this type so WPF looks up the control's template
            // under GaugeView in the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GaugeView), new FrameworkPropertyMetadata(typeof(GaugeView)));
        }

		private readonly IChartViewModel _viewModel;

		public GaugeView(IChartViewModel viewModel)
		{
			_viewModel = viewModel;

			// The view model's culture becomes the Language of this element, so bindings in the
			// loaded content convert and format with that culture instead of the WPF default.
			var xmlLanguage = XmlLanguage.GetLanguage(viewModel.CurrentCulture.Name);
			SetValue(LanguageProperty, xmlLanguage);

			InitializeComponent();
            DataContext = viewModel;
            // No gauges exist until the first ChartUpdated arrives. The handler is removed again
            // in Dispose.
            viewModel.ChartUpdated += OnChartUpdated;
		}

		/// <summary>
		/// Filled by AddDataLine and AddLimitLine in build order and cleared on teardown.
		/// UpdateLegendPlacement hands it to the legend once all gauges exist.
		/// </summary>
		private readonly List<ChartSeriesDataItem> _legendItems = new List<ChartSeriesDataItem>();
		public IEnumerable<ChartSeriesDataItem> LegendItems => _legendItems;

		/// <summary>
		/// Every update rebuilds the whole view; nothing is patched in place.
		/// </summary>
		private void OnChartUpdated(object sender, EventArgs e)
		{
			if (_disposed)
			{
				return;
			}

			// Nothing is built on the first event, so teardown is skipped. Later events remove the
			// old panels and dispose the old legend items first; otherwise the new gauges would be
			// added beside the old ones.
			if (_initialized)
			{
				UninitializeChart();
			}

			InitializeChart();
			_initialized = true;
		}

		private bool _disposed;
		private bool _initialized;

        /// <summary>
        /// Math.Round accepts at most 15 fractional digits and throws above that, so every decimal
        /// count handed to it is capped with this.
        /// </summary>
        const int MaxDecimalsSupportedByRound = 15;
        /// <summary>
        /// This is the threshold (1e-14) below which a single value or a bound delta is treated as
        /// zero.
        /// </summary>
        private static readonly double Epsilon = Math.Pow(10, -14);
        /// <summary>
        /// This is static and shared by every GaugeView. The color-band code rebuilds it on each
        /// call and takes each band's line type from its own range.
        /// </summary>
        private static List<KeyValuePair<double, LineTypeT>> _lineTypeSourceCollection;

		public static double GetAutoPointerValue(DependencyObject obj)
		{
			return (double)obj.GetValue(AutoPointerValueProperty);
		}

		public static void SetAutoPointerValue(DependencyObject obj, double value)
		{
			obj.SetValue(AutoPointerValueProperty, value);
		}

		/// <summary>
		/// Registered with CircularPointer as owner. AddDataLine binds it instead of Value when the
		/// source's axis lacks a fixed minimum or maximum. The callback then rescales the gauge
		/// before moving the needle.
		/// </summary>
		public static readonly DependencyProperty AutoPointerValueProperty = 
			DependencyProperty.RegisterAttached("AutoPointerValue", typeof(double), typeof(CircularPointer), new UIPropertyMetadata(AutoPointerValueChanged));

		private static void AutoPointerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				var pointer = d as CircularPointer;
				if (pointer == null)
				{
					return;
				}

				// The link runs pointer.Tag to gauge (set in AddDataLine) and gauge.Tag to
				// GaugeView (set in CreateGaugeControl). If any link is missing, the value is
				// dropped and the needle does not move.
				var gauge = pointer.Tag as CircularGauge;
				if (gauge == null)
				{
					return;
				}

				var scale = gauge.Scales != null && gauge.Scales.Count >= 1 ? gauge.Scales[0] : null;
				if (scale == null)
				{
					return;
				}

				var gaugeView = gauge.Tag as GaugeView;
				if (gaugeView == null)
				{
					return;
				}

				var pointerValue = (double)e.NewValue;
				// Only values on or beyond the current bounds trigger a rescale. On a 0 to 1
				// scale, 0.4 just moves the needle. A value of 3 recomputes the bounds from every
				// pointer and range value on the scale, then recomputes the bands.
				if (pointerValue <= scale.Minimum || pointerValue >= scale.Maximum)
				{
					AdjustScaleMinMax(scale, gaugeView);
					AdjustColorBands(scale);
				}

				// This is set after any rescale, so the needle value is applied against the new
				// bounds.
				pointer.Value = pointerValue;
			}
			catch (Exception)
			{

			}
		}

        /// <summary>
        /// Set from the view model at the start of each InitializeChart and read by AddLimitLine
        /// and AdjustColorBands. Being static, the instance that built its gauges last decides the
        /// band mode for every GaugeView.
        /// </summary>
        public static Fdi.Ui.GaugeColorEddType EnumEddType { get; set; }

		public static double GetRangeValue(DependencyObject obj)
		{
			return (double)obj.GetValue(RangeValueProperty);
		}

		public static void SetRangeValue(DependencyObject obj, double value)
		{
			obj.SetValue(RangeValueProperty, value);
		}

		/// <summary>
		/// The NaN default marks a range whose value has not arrived yet. AdjustScaleMinMax filters
		/// NaN out, so an unbound range never moves the bounds.
		/// </summary>
		public static readonly DependencyProperty RangeValueProperty = 
			DependencyProperty.RegisterAttached("RangeValue", typeof(double), typeof(CircularRange), new UIPropertyMetadata(double.NaN, RangeValueChanged));

		/// <summary>
		/// Holds each range's limit kind, set in AddLimitLine before the value binding.
		/// TwoGaugeColorBandSequence reads it back while building the line-type list.
		/// </summary>
		private static readonly DependencyProperty LimitLineTypeProperty =
			DependencyProperty.RegisterAttached("LimitLineType", typeof(LineTypeT), typeof(GaugeView));

		private static void RangeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				var range = d as CircularRange;
				if (range == null)
				{
					return;
				}

				var circularScale = range.Tag as CircularScale;
				if (circularScale == null)
				{
					return;
				}
				
				// BuildGuageScale sets the scale's Tag to the view only when the axis has no fixed
				// bounds. Scales with fixed axis bounds therefore never rescale here, but their
				// bands are still recomputed below.
				var gaugeView = circularScale.Tag as GaugeView;
				if (gaugeView != null)
				{
					var rangeValue = (double)e.NewValue;
					if (rangeValue <= circularScale.Minimum || rangeValue >= circularScale.Maximum)
					{
						AdjustScaleMinMax(circularScale, gaugeView);
					}
				}

				// Bands are recomputed on every range value change, whether or not the bounds
				// moved, because each band's ends come from the values of its neighbours.
				AdjustColorBands(circularScale);
			}
			catch (Exception)
			{

			}
		}
		
		/// <summary>
		/// Gathers every finite range and pointer value on the scale, derives rounded bounds from
		/// them, then recomputes the interval sizes and label decimals to suit the new span.
		/// </summary>
		private static void AdjustScaleMinMax(CircularScale scale, GaugeView gaugeView)
        {
			List<double> allValues = new List<double>();

			if (scale.Ranges != null && scale.Ranges.Count > 0)
			{
				// NaN drops ranges whose binding has not delivered a value yet, and infinities are
				// dropped so the bounds stay finite.
				allValues.AddRange(
					scale.Ranges.Select(range => (double)(range.GetValue(RangeValueProperty))).
					Where(rangeValue => !double.IsNaN(rangeValue) && !(double.IsInfinity(rangeValue))));
			}

            if (scale.Pointers != null && scale.Pointers.Count > 0)
			{
				allValues.AddRange(
					scale.Pointers.Select(pointer => (double)(pointer.GetValue(AutoPointerValueProperty))).
					Where(pointerValue => !double.IsNaN(pointerValue) && !(double.IsInfinity(pointerValue))));
			}

            // With no usable value, the scale keeps its current bounds and intervals.
            if (allValues.Count <= 0)
			{
				return;
			}

            // adapt min max first
			Tuple<double, double> minMax = CalculateMinimumAndMaximum(allValues);
			scale.Maximum = minMax.Item2;
            scale.Minimum = minMax.Item1;

			// Label length and height class choose the major interval count, in the same way as
			// BuildGuageScale.
			int tickLabelMaxLength = GetMaxTextLength(scale.Minimum, scale.Maximum, gaugeView._viewModel.CurrentCulture);
			var majorIntervalCount = gaugeView.GetMajorIntervalCount(tickLabelMaxLength);
			var minorIntervalCount = gaugeView.GetMinorIntervalCount();

			double range = scale.Maximum - scale.Minimum;
			// Example: bounds 0 to 20 on a MEDIUM or larger view. The longest label, 20, has 2
			// characters, giving 10 major intervals of 2, and then 5 minor intervals of 0.4 each.
			scale.MajorIntervalValue = Math.Abs(range / majorIntervalCount);
			scale.MinorIntervalValue = scale.MajorIntervalValue / minorIntervalCount;
				
			if (scale.Ticks == null)
			{
				return;
			}
			// Decimals come from both the bounds and the major interval width, so every label
			// shows the digits it needs.
			int decimals = GetDecimals(scale.Minimum, scale.Maximum, majorIntervalCount);
			foreach (var label in scale.Ticks)
			{
				var labelTick = label as CircularLabelTick;
				if (labelTick != null)
				{
					AdjustLabelTickNumberFormat(labelTick, gaugeView._viewModel.CurrentCulture, decimals);
				}
			}
		}

		/// <summary>
		/// A single value gets a span that starts or ends at zero; for example, 4 gives 0 to 8 and
		/// -3 gives -6 to 0. With several values, each bound moves outward by the whole spread:
		/// values 2 and 6 give -2 to 10, and AdaptMinMax turns that into -10 to 10.
		/// </summary>
		private static Tuple<double, double> CalculateMinimumAndMaximum(List<double> pointerValues)
		{
			double max;
			double min;

			if (pointerValues.Count == 1)
			{
				// handle the case with a single value

				// case of pointer close to zero: artificially create min and max values around zero
				if (Math.Abs(pointerValues.Single()) < Epsilon)
				{
					min = -0.5;
					max = 0.5;
				}
				// case of pointer > 0: minimum is zero and maximum is two times the pointer value
				else if (pointerValues.Single() > 0)
				{
					min = 0;
					max = pointerValues.Single() * 2;
				}
				// case of pointer < 0: minimum is two times the pointer value  an maximum is zero
				else
				{
					max = 0;
					min = pointerValues.Single() * 2;
				}
			}
			else
			{
				// handle the general case with more than one value: 
				// calculate minimum and maximum from all values (pointer or range)

				max = pointerValues.Max();
				min = pointerValues.Min();

				double minMaxHalfDelta = max - min;

				// enhance the range artificially for better display
				max = max + minMaxHalfDelta;
				min = min - minMaxHalfDelta;
			}

			return AdaptMinMax(min, max);
		}

		/// <summary>
		/// Rounds the bounds outward to a step that suits the span. A span of 10 or more snaps to
		/// tens, and a span over 1 but under 10 snaps to whole numbers. Smaller spans, including
		/// exactly 1, snap to a decimal place that depends on the span's size.
		/// </summary>
		private static Tuple<double, double> AdaptMinMax(double min, double max)
		{
			double delta = Math.Abs(max - min);
			double minNew, maxNew;

			if (delta >= 10.0)
			{
				minNew = (Math.Floor(min / 10.0)) * 10.0;
				maxNew = Math.Ceiling(max / 10.0) * 10.0;
			}
			else if (delta > 1 && delta < 10.0)
			{
				minNew = Math.Floor(min);
				maxNew = Math.Ceiling(max);
			}
			else
			{
				// A near-zero span would make Log10 infinite, so 0.001 is used in its place.
				delta = Math.Abs(delta) < Epsilon ? 0.001 : delta;

				double log10 = Math.Log10(delta);
				// Example: for min 0.12 and max 0.32, the delta is 0.2, Log10 is about -0.7, and
				// its ceiling is 0, so leftOfZero is 1 and the bounds round to one decimal.
				int leftOfZero = -1 * (int)Math.Ceiling(log10) + 1;
				// Moving half a unit outward before rounding makes this act like floor and ceiling
				// at that decimal place. In the example, 0.07 rounds to 0.1 and 0.37 to 0.4.
				minNew = Math.Round(min - 0.5 / Math.Pow(10, leftOfZero), leftOfZero);
				maxNew = Math.Round(max + 0.5 / Math.Pow(10, leftOfZero), leftOfZero);
			}

			return new Tuple<double, double>(minNew, maxNew);
		}

        /// <summary>
        /// Orders the ranges by value and lays them end to end from the scale minimum. With a
        /// minimum of 0 and values 30 and 70, the bands are 0 to 30 and 30 to 70, and nothing is
        /// drawn above the highest value.
        /// </summary>
        private static void OneGaugeColorBandSequence(CircularScale scale)
        {
            _lineTypeSourceCollection.Clear();

            //Orders the ranges by their value
            List<Tuple<CircularRange, double>> gaugeRangeSequenceList = (from circularRange in scale.Ranges.OfType<CircularRange>()
                                                                         select new { circularRange, rangeValue = (double)(circularRange.GetValue(RangeValueProperty)) }
                                                     into d
                                                     select new Tuple<CircularRange, double>(d.circularRange, d.rangeValue)
                                                     into Ranges
                                                     orderby Ranges.Item2
                                                     select Ranges).ToList();

            double rangeStart = scale.Minimum; //Start value of all the ranges
            foreach (Tuple<CircularRange, double> rangeSequence in gaugeRangeSequenceList)
            {
                rangeSequence.Item1.StartValue = rangeStart;
                rangeSequence.Item1.EndValue = rangeSequence.Item2;
                rangeStart = rangeSequence.Item2;
            }

        }

        /// <summary>
        /// Low limits become bands stacked upward from the scale minimum, each ending at its own
        /// value. High limits become bands from their own value up to the next limit or to the
        /// scale maximum.
        /// </summary>
        private static void TwoGaugeColorBandSequence(CircularScale scale)
        {
            // AddLimitLine hides all ranges in this mode when the minimum is nonzero, and they are
            // shown again here once bands are laid out.
            if (scale.Minimum != 0)
            {
                foreach (RangeBase range in scale.Ranges)
                {
                    range.Visibility = Visibility.Visible;
                }
            }
            _lineTypeSourceCollection.Clear();

            //Orders the ranges by their value
            List<Tuple<CircularRange, double>> gaugeRangeSequenceList = (from circularRange in scale.Ranges.OfType<CircularRange>()
                                                                         select new { circularRange, rangeValue = (double)(circularRange.GetValue(RangeValueProperty)) }
                                                     into d
                                                     select new Tuple<CircularRange, double>(d.circularRange, d.rangeValue)
                                                     into Ranges
                                                     orderby Ranges.Item2
                                                     select Ranges).ToList();

            double rangeStart = scale.Minimum; //Start value of all the ranges
            double rangeEnd = scale.Maximum;   //End value of all the ranges

            // Entries are kept in sorted order with +Infinity skipped, matching the skip in the
            // band loop below, so index y there points at the same range's line type.
            for (int p = 0; p < gaugeRangeSequenceList.Count; p++)
            {
                // Each range carries its own line type, so limits may be added in any order.
                // Infinite values are skipped.
                if (gaugeRangeSequenceList.ElementAt(p).Item2 != double.PositiveInfinity)
                    _lineTypeSourceCollection.Add(
                                new KeyValuePair<double, LineTypeT>(
                                                gaugeRangeSequenceList.ElementAt(p).Item2,
                                                (LineTypeT)gaugeRangeSequenceList.ElementAt(p).Item1.GetValue(LimitLineTypeProperty)));
            }

            int y = 0;
            bool isInactiveExist = false, isActiveExist = false, isAlertExist = false;
            // Any High or HighHigh entry sets isAlertExist, and any Low or LowLow entry sets
            // isActiveExist. The scan direction does not change the result.
            for (int t = _lineTypeSourceCollection.Count - 1; t >= 0; t--)
            {
                KeyValuePair<double, LineTypeT> lineType = _lineTypeSourceCollection.ElementAt(t);
                switch (lineType.Value)
                {
                    case LineTypeT.HighLimit:
                    case LineTypeT.HighHighLimit:
                        isAlertExist = true;
                        break;
                    case LineTypeT.LowLimit:
                    case LineTypeT.LowLowLimit:
                        isActiveExist = true;
                        break;
                }
            }

            // After this, whenever a high limit exists, the first branch below lays out both
            // kinds. Lows only go to the isActiveExist branch. With neither kind, no band is
            // touched.
            if (isAlertExist & isActiveExist)
                isInactiveExist = true;
            else if (!isAlertExist & isActiveExist)
            {
                isInactiveExist = false;
                isAlertExist = false;
                isActiveExist = true;
            }
            else if (isAlertExist && !isActiveExist)
            {
                isInactiveExist = false;
                isAlertExist = true;
                isActiveExist = false;
            }

            // Example: minimum 0, maximum 100, limits LowLow 10, Low 20, High 80 and HighHigh 90
            // give the bands 0 to 10, 10 to 20, 80 to 90 and 90 to 100.
            foreach (Tuple<CircularRange, double> rangeSequence in gaugeRangeSequenceList)
            {
                if (rangeSequence.Item2 != double.PositiveInfinity)
                {
                    if (isInactiveExist | isAlertExist)
                    {
                        if (_lineTypeSourceCollection.ElementAt(y).Value == LineTypeT.LowLimit ||
                            _lineTypeSourceCollection.ElementAt(y).Value == LineTypeT.LowLowLimit)
                        {
                            rangeSequence.Item1.StartValue = rangeStart;
                            rangeSequence.Item1.EndValue = rangeSequence.Item2;
                            // Only low limits move rangeStart, so lows stack upward. High bands
                            // never depend on the lows beneath them.
                            rangeStart = rangeSequence.Item2;
                        }

                        else if (_lineTypeSourceCollection.ElementAt(y).Value == LineTypeT.HighLimit ||
                                _lineTypeSourceCollection.ElementAt(y).Value == LineTypeT.HighHighLimit)
                        {
                            int j = y;
                            rangeSequence.Item1.StartValue =
                            rangeSequence.Item2;
                            // Entry j + 1 is the next larger finite limit, and the last high band
                            // runs to the scale maximum.
                            if (j + 1 < _lineTypeSourceCollection.Count)
                                rangeSequence.Item1.EndValue = _lineTypeSourceCollection.ElementAt(j + 1).Key;
                            else
                                rangeSequence.Item1.EndValue = rangeEnd;
                        }
                    }

                    else if (isActiveExist)
                    {
                        rangeSequence.Item1.StartValue = rangeStart;
                        rangeSequence.Item1.EndValue = rangeSequence.Item2;
                        rangeStart = rangeSequence.Item2;
                    }
                    y++;
                }
            }
        }

		/// <summary>
		/// Any mode other than the two-sequence mode falls back to the one-sequence layout.
		/// </summary>
		private static void AdjustColorBands(CircularScale scale)
        {
            switch (EnumEddType)
            {
                case GaugeColorEddType.OneGaugeColorbandSequence:
                    OneGaugeColorBandSequence(scale);
                    break;
                case GaugeColorEddType.TwoGaugeColorBandSequence:
                    TwoGaugeColorBandSequence(scale);
                    break;
                default:
                    OneGaugeColorBandSequence(scale);
                    break;
            }
        }

		/// <summary>
		/// Formats both bounds with up to 15 decimals and no thousands separators and returns the
		/// longer length. For example, -12.5 counts 5 characters, and 1234.5 counts 6, which pushes
		/// GetMajorIntervalCount to fewer intervals.
		/// </summary>
		private static int GetMaxTextLength(double value1, double value2, CultureInfo cultureInfo)
		{
			string value1AsCultureString = value1.ToString("#.###############", cultureInfo);
			int value1Length = value1AsCultureString.Length;
			string value2AsCultureString = value2.ToString("#.###############", cultureInfo);
			int value2Length = value2AsCultureString.Length;
			return value1Length <= value2Length ? value2Length : value1Length;
		}

		/// <summary>
		/// The bound decimals are capped at 14 so that rounding the interval width to one more
		/// place stays within Math.Round's 15-digit limit. Example: for 0 to 1 over 5 intervals,
		/// the bounds have no decimals and the width 0.2 has one, so the labels show one decimal.
		/// </summary>
		private static int GetDecimals(double min, double max, int intervals)
		{
			int decimalsMin = GetDecimals(min);
			int decimalsMax = GetDecimals(max);
			int decimalsBounds = Math.Min(Math.Max(decimalsMin, decimalsMax), MaxDecimalsSupportedByRound - 1);
			int decimalsDelta = GetDecimals(Math.Round(Math.Abs((max - min) / intervals), decimalsBounds + 1));
			return Math.Min(Math.Max(decimalsBounds, decimalsDelta), MaxDecimalsSupportedByRound);
		}

		private static int GetDecimals(double value)
		{
			// Invariant culture guarantees '.' as the separator that the Split relies on, and the
			// '#' digits drop trailing zeros.
			var decimalsAsString = value.ToString("#.###############", CultureInfo.InvariantCulture);
			var decimalsPerPart = decimalsAsString.Split('.');
			if (decimalsPerPart.Length < 2)
			{
				return 0;
			}
			if (decimalsPerPart[1] == "0")
			{
				return 0;
			}
			return decimalsPerPart[1].Length;
		}

		private static void AdjustLabelTickNumberFormat(CircularLabelTick labelTick, CultureInfo cultureInfo, int decimals)
		{
			// The culture's NumberFormat is cloned so that only this label tick sees the changed
			// decimals and the blank group separator. The clone is a writable copy even when the
			// culture's own format is read-only.
			var numberFormatInfo = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
			numberFormatInfo.NumberDecimalDigits = decimals;
			numberFormatInfo.NumberGroupSeparator = string.Empty;
			labelTick.NumberFormatInfo = numberFormatInfo;
		}

		private ItemsControl _legend;
		/// <summary>
		/// This is passed by reference to Palette.GetLineColor, which can advance it. It is reset
		/// to 0 on teardown so each rebuild starts colour assignment from the same point.
		/// </summary>
		private int _defaultLineColorIndex;

        /// <summary>
        /// Tag = this lets AutoPointerValueChanged reach the view from the gauge. Each part takes
        /// the style property when it targets the right type and otherwise the resource with the
        /// same key; TryFindResource yields null when that resource is absent.
        /// </summary>
        private CircularGauge CreateGaugeControl(Ui.ViewModel.IAxisViewModel axis)
        {
            var gauge = new CircularGauge
            {
                SizeToContainer = true,
                Margin = new Thickness(0, 0, 2, 0),
                Tag = this
            };
            SkinStorage.SetVisualStyle(gauge, "Metro");
            gauge.Style = CircularGaugeStyle != null && CircularGaugeStyle.TargetType == typeof(CircularGauge) ? CircularGaugeStyle : TryFindResource("CircularGaugeStyle") as Style;

            gauge.Scales.Add(BuildGuageScale(axis));

            // The scale radius stays 10 inside the gauge radius unless the gauge radius is 10 or
            // less.
            gauge.Scales[0].Radius = gauge.Radius <= 10 ? gauge.Radius : gauge.Radius - 10d;

            InitializeScaleTicks(gauge.Scales[0]);

            var cap = new PointerCap
            {
                PointerCapRadius = 4,
                Style = PointerCapStyle != null && PointerCapStyle.TargetType == typeof(PointerCap) ? PointerCapStyle : TryFindResource("PointerCapStyle") as Style
            };
            gauge.Scales[0].PointerCap = cap;

            // The axis units are shown as a label inside the gauge. The ToolTipStyle lookup uses
            // FindResource, which throws when the key is missing, unlike the part style lookups.
            var customLabel = new CircularCustomLabel
            {
                LabelValue = axis == null || axis.Units == null ? string.Empty : axis.Units,
                BackgroundBrush = new SolidColorBrush(Colors.Black),
                ToolTip = new CustomToolTip { Content = axis, Style = FindResource("ToolTipStyle") as Style }
            };

            gauge.CustomLabels.Add(customLabel);
            gauge.CustomLabels[0].Location = new Point(50, 82);

            return gauge;
        }

        /// <summary>
        /// Adds one needle and one legend item for each visible parameter of the source, each
        /// taking the next palette colour unless the source names one.
        /// </summary>
        private void AddDataLine(Ui.ViewModel.IChartSourceViewModel gaugeSource, CircularGauge gauge)
        {
            if (gaugeSource.Parameters == null || gaugeSource.Parameters.Count <= 0)
                return;

            foreach (Ui.ViewModel.IChartParameterViewModel parameter in gaugeSource.Parameters)
            {
                if (parameter.IsVisible)
                {
                    var fontSize = _viewModel.Height == Ui.DataModel.SizeT.SMALL ? 10 : FontSize;
                    var brush = Palette.GetLineColor(gaugeSource.LineColor, ref _defaultLineColorIndex);
                    var legend = new ChartSeriesDataItem(gaugeSource, parameter, brush, true, fontSize);

                    CircularPointer pointer = new CircularPointer
                    {
                        PointerNeedleType = PointerNeedleType.SingleNeedle,
                        NeedleStyle = NeedleStyle.SlimNeedle,
                        IsEnabled = false,
                        PointerPlacement = ScalePlacement.Outside,
                        BackgroundBrush = gaugeSource.LineType == LineTypeT.Transparent ? Brushes.Transparent : legend.ColorBrush,
                        BorderBrush = gaugeSource.LineType == LineTypeT.Transparent ? new SolidColorBrush(legend.ColorBrush.Color) : Brushes.Transparent,
                        BorderWidth = 1,
                        PointerWidth = legend.Emphasis ? 7 : 4,
                        PointerLength = _viewModel.Height <= Ui.DataModel.SizeT.SMALL ? 8 : 10,
                        ToolTip = new CustomToolTip { Content = legend, Style = FindResource("ToolTipStyle") as Style }
                    };
                    pointer.Style = CircularPointerStyle != null && CircularPointerStyle.TargetType == typeof(CircularPointer) ? CircularPointerStyle : TryFindResource("CircularPointerStyle") as Style;

                    gauge.Scales[0].Pointers.Add(pointer);
                    // The Tag must be set before the bindings below, because binding
                    // AutoPointerValue fires its change callback right away and that callback
                    // needs the gauge.
                    pointer.Tag = gauge;

                    var valueBinding = new Binding() { Source = legend, Path = new PropertyPath("GaugeValue") };
                    // When the axis has both bounds, the value goes straight to Value and the
                    // scale stays fixed. Otherwise it goes through AutoPointerValue so the scale
                    // grows to fit.
                    if (gaugeSource.VerticalAxis != null && gaugeSource.VerticalAxis.Maximum != null && gaugeSource.VerticalAxis.Minimum != null)
                    {
                        pointer.SetBinding(CircularPointer.ValueProperty, valueBinding);
                    }
                    else
                    {
                        pointer.SetBinding(AutoPointerValueProperty, valueBinding);
                    }
                    var visibilityBinding = new Binding() { Source = legend, Path = new PropertyPath("ValueVisibility") };
                    pointer.SetBinding(FrameworkElement.VisibilityProperty, visibilityBinding);
                    // Pointers are created with IsEnabled false, and this keeps their tooltips
                    // working anyway.
                    ToolTipService.SetShowOnDisabled(pointer, true);
                    _legendItems.Add(legend);
                }
            }
        }

        /// <summary>
        /// A limit source adds one range, driven only by its first parameter, and nothing is added
        /// when that parameter is hidden. The Tag and the line type are set before the value
        /// binding, because binding fires RangeValueChanged, which needs the scale and reads the
        /// line type.
        /// </summary>
        private void AddLimitLine(Ui.ViewModel.IChartSourceViewModel gaugeSource, CircularGauge gauge)
        {
            if (!(gaugeSource.Parameters != null && gaugeSource.Parameters.Count > 0 && gaugeSource.Parameters[0].IsVisible))
                return;

            var fontSize = _viewModel.Height == Ui.DataModel.SizeT.SMALL ? 10 : FontSize;
            var brush = Palette.GetLineColor(gaugeSource.LineColor, ref _defaultLineColorIndex);
            var legend = new ChartSeriesDataItem(gaugeSource, gaugeSource.Parameters[0], brush, true, fontSize);

            CircularRange range = new CircularRange
            {
                BackgroundBrush = legend.ColorBrush,
                BorderBrush = legend.ColorBrush,
                ToolTip = new CustomToolTip { Content = legend, Style = FindResource("ToolTipStyle") as Style }
            };
            range.Style = CircularRangeStyle != null && CircularRangeStyle.TargetType == typeof(CircularRange) ? CircularRangeStyle : TryFindResource("CircularRangeStyle") as Style;

            gauge.Scales[0].Ranges.Add(range);
            range.Tag = gauge.Scales[0];
            range.SetValue(LimitLineTypeProperty, gaugeSource.LineType.Value);

            var valueBinding = new Binding() { Source = legend, Path = new PropertyPath("GaugeValue") };
            range.SetBinding(RangeValueProperty, valueBinding);
            var visibilityBinding = new Binding() { Source = legend, Path = new PropertyPath("ValueVisibility") };
            range.SetBinding(FrameworkElement.VisibilityProperty, visibilityBinding);
            _legendItems.Add(legend);

            // In two-sequence mode with a nonzero minimum, every range on the scale is hidden
            // here, and TwoGaugeColorBandSequence makes them visible again.
            switch (EnumEddType)
            {
                case Ui.GaugeColorEddType.OneGaugeColorbandSequence:
                    break;
                case Ui.GaugeColorEddType.TwoGaugeColorBandSequence:
                    if (gauge.Scales[0].Minimum != 0)
                    {
                        foreach (RangeBase circularRange in gauge.Scales[0].Ranges)
                        {
                            circularRange.Visibility = Visibility.Hidden;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// An axis with both bounds fixes the scale range. A logarithmic axis replaces bounds of 0
        /// or less with 0.1. Example, linear 0 to 50 on a MEDIUM or larger view: 10 major intervals
        /// of 5, each with 5 minor intervals of 1.
        /// </summary>
        private CircularScale BuildGuageScale(Ui.ViewModel.IAxisViewModel axis)
        {
            var gaugeScale = new CircularScale
            {
                GapSweepAngle = 300,
                StartAngle = 120,
                ScaleBarSize = _viewModel.Height < Ui.DataModel.SizeT.MEDIUM ? 3.0 : 10.0,
                Style = CircularScaleStyle != null && CircularScaleStyle.TargetType == typeof(CircularScale) ? CircularScaleStyle : TryFindResource("CircularScaleStyle") as Style
            };

            if (axis != null && axis.Maximum != null && axis.Minimum != null)
            {
                gaugeScale.IsLogarithmic = !axis.Linear;
                double highVal = axis.Maximum.Value;
                double lowVal = axis.Minimum.Value;
                gaugeScale.Minimum = axis.Linear ? lowVal : lowVal <= 0 ? 0.1 : lowVal;
                gaugeScale.Maximum = axis.Linear ? highVal : highVal <= 0 ? 0.1 : highVal;
                double delta = axis.Linear ? highVal - lowVal : Math.Log10(gaugeScale.Maximum);
                if (axis.Linear)
                {
                    int tickLabelMaxLength = GetMaxTextLength(gaugeScale.Minimum, gaugeScale.Maximum, _viewModel.CurrentCulture);
                    gaugeScale.MajorIntervalValue = Math.Abs(delta / GetMajorIntervalCount(tickLabelMaxLength));
                    gaugeScale.MinorIntervalValue = gaugeScale.MajorIntervalValue / GetMinorIntervalCount();
                }
                else
                {
                    // On a logarithmic scale the major interval is left to the gauge, and the
                    // minor interval is kept in step with it whenever it changes.
                    gaugeScale.MajorIntervalValueChanged += (o, args) =>
                    {
                        gaugeScale.MinorIntervalValue = gaugeScale.MajorIntervalValue / GetMinorIntervalCount();
                    };
                }
                gaugeScale.ToolTip = new CustomToolTip { Content = axis, Style = FindResource("ToolTipStyle") as Style };
            }
            else
            {
                // Without axis bounds, the scale starts as a 0 to 1 placeholder. Setting the Tag
                // lets the value callbacks resize it to the incoming values.
                gaugeScale.Minimum = 0;
                gaugeScale.Maximum = 1;
                gaugeScale.MajorIntervalValue = Math.Abs(1.0 / GetMajorIntervalCount(1));
                gaugeScale.MinorIntervalValue = gaugeScale.MajorIntervalValue / GetMinorIntervalCount();
                gaugeScale.Tag = this;
            }
            return gaugeScale;
        }

        private void InitializeScaleTicks(CircularScale gaugeScale)
        {
            CircularMarkTick minorTick = new CircularMarkTick()
            {
                TickStyle = TickStyle.Minor,
                Style = MinorCircularMarkTickStyle != null && MinorCircularMarkTickStyle.TargetType == typeof(CircularMarkTick) ? MinorCircularMarkTickStyle : TryFindResource("MinorCircularMarkTickStyle") as Style
            };

            // An axis given with its minimum above its maximum is shown by mirroring the scale.
            if (gaugeScale.Minimum > gaugeScale.Maximum)
            {
                gaugeScale.FlowDirection = FlowDirection.RightToLeft;
            }
            gaugeScale.Ticks.Add(minorTick);
            CircularMarkTick majorTick = new CircularMarkTick()
            {
                TickStyle = TickStyle.Major,
                Style = MajorCircularMarkTickStyle != null && MajorCircularMarkTickStyle.TargetType == typeof(CircularMarkTick) ? MajorCircularMarkTickStyle : TryFindResource("MajorCircularMarkTickStyle") as Style
            };
            gaugeScale.Ticks.Add(majorTick);

            CircularLabelTick labelTick = new CircularLabelTick()
            {
                TickStyle = TickStyle.Major,
                Style = CircularLabelTickStyle != null && CircularLabelTickStyle.TargetType == typeof(CircularLabelTick) ? CircularLabelTickStyle : TryFindResource("CircularLabelTickStyle") as Style
            };
            gaugeScale.Ticks.Add(labelTick);

            // Label decimals are computed the same way AdjustScaleMinMax does after a rescale.
            int tickLabelMaxLength = GetMaxTextLength(gaugeScale.Minimum, gaugeScale.Maximum, _viewModel.CurrentCulture);
            int majorIntervalCount = GetMajorIntervalCount(tickLabelMaxLength);
            int decimals = GetDecimals(gaugeScale.Minimum, gaugeScale.Maximum, majorIntervalCount);
            AdjustLabelTickNumberFormat(labelTick, _viewModel.CurrentCulture, decimals);
        }

		/// <summary>
		/// Up to SMALL, 2 major intervals. Below MEDIUM, 5, or 2 when labels are longer than 5
		/// characters. Otherwise 10, or 5 for long labels.
		/// </summary>
		private int GetMajorIntervalCount(int tickLabelMaxLength)
		{
			if (_viewModel.Height <= Ui.DataModel.SizeT.SMALL)
			{
				return 2;
			}
			if (_viewModel.Height < Ui.DataModel.SizeT.MEDIUM)
			{
				return tickLabelMaxLength <= 5 ? 5 : 2;
			}
			return tickLabelMaxLength <= 5 ? 10 : 5;
		}

		private int GetMinorIntervalCount()
		{
			return _viewModel.Height >= Ui.DataModel.SizeT.MEDIUM ? 5 : 3;
		}

        /// <summary>
        /// Row 0 holds the header, capped at 20 pixels high, and row 1 gives the gauge all
        /// remaining space.
        /// </summary>
        private Grid CreateGaugePanel()
        {
            var panel = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(2, 8, 2, 0),
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto), MaxHeight = 20},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                }
            };
            return panel;
        }

		/// <summary>
		/// A group with several sources is titled by its axis label; such groups always have a
		/// non-null axis, because each axis-less source forms its own group. A single-source group
		/// uses the source's label, left empty and collapsed when it is the only group and has at
		/// most one parameter.
		/// </summary>
		private TextBlock CreateGaugeHeader(Tuple<Ui.ViewModel.IAxisViewModel, List<Ui.ViewModel.IChartSourceViewModel>> sourceGroup, int numberOfSourceGroups)
		{
			string headerText = sourceGroup.Item2.Count > 1 ? sourceGroup.Item1.Label : numberOfSourceGroups == 1 && sourceGroup.Item2[0].Parameters.Count <= 1 ? string.Empty : sourceGroup.Item2[0].Label;
			string helpText = sourceGroup.Item2.Count > 1 ? sourceGroup.Item1.Help : numberOfSourceGroups == 1 && sourceGroup.Item2[0].Parameters.Count <= 1 ? string.Empty : sourceGroup.Item2[0].Help;
			var header = new TextBlock
			{
				Text = headerText,
				TextTrimming = TextTrimming.CharacterEllipsis,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Bottom,
				Margin = new Thickness(0, 0, 0, 4),
				ToolTip = new CustomToolTip { Content = new LabelHelpToolTipViewModel(headerText, helpText) },
				Visibility = string.IsNullOrWhiteSpace(headerText) && numberOfSourceGroups == 1 ? Visibility.Collapsed : Visibility.Visible
			};
			ToolTipService.SetShowOnDisabled(header, true);
			return header;
		}

        /// <summary>
        /// Sources sharing the same axis instance end up in one group, kept in order of first
        /// appearance. Each source without an axis gets a group of its own.
        /// </summary>
        IEnumerable<Tuple<Ui.ViewModel.IAxisViewModel, List<Ui.ViewModel.IChartSourceViewModel>>> GroupSourcesByAxis(IEnumerable<Ui.ViewModel.IChartSourceViewModel> sources)
        {
            List<Tuple<Ui.ViewModel.IAxisViewModel, List<Ui.ViewModel.IChartSourceViewModel>>> sourcesByAxis = new List<Tuple<Ui.ViewModel.IAxisViewModel, List<Ui.ViewModel.IChartSourceViewModel>>>();

            foreach (var source in sources)
            {
                if (source.VerticalAxis == null)
                {
                    sourcesByAxis.Add(new Tuple<Ui.ViewModel.IAxisViewModel, List<Ui.ViewModel.IChartSourceViewModel>>(null, new List<Ui.ViewModel.IChartSourceViewModel>() { source }));
                }
                else
                {
                    var existingAxis = sourcesByAxis.FirstOrDefault(x => x.Item1 == source.VerticalAxis);
                    if (existingAxis == null)
                    {
                        sourcesByAxis.Add(new Tuple<Ui.ViewModel.IAxisViewModel, List<Ui.ViewModel.IChartSourceViewModel>>(source.VerticalAxis, new List<Ui.ViewModel.IChartSourceViewModel>() { source }));
                    }
                    else
                    {
                        existingAxis.Item2.Add(source);
                    }
                }
            }

            return sourcesByAxis;
        }

        private void UpdateLegendPlacement(int numberOfColumnsRequired)
        {
            // A single gauge gets the vertical legend in the right column spanning all rows.
            // Several gauges get the horizontal legend in row 2 across both columns. FindResource
            // throws on a missing key, and a resource that is not an ItemsControl leaves no
            // legend.
            _legend = (numberOfColumnsRequired == 1 ? FindResource("VerticalLegend") : FindResource("HorizontalLegend")) as ItemsControl;
            if (_legend == null)
            {
                return;
            }
            _legend.Margin = new Thickness(2, 8, 2, 0);
            _legend.ItemsSource = LegendItems;
            ControlPlaceHolder.Children.Add(_legend);
            if (numberOfColumnsRequired == 1)
            {
                _legend.ItemsSource = LegendItems;
                _legend.HorizontalAlignment = HorizontalAlignment.Right;
                _legend.HorizontalContentAlignment = HorizontalAlignment.Right;
                _legend.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetColumn(_legend, 1);
                Grid.SetRow(_legend, 0);
                Grid.SetRowSpan(_legend, 3);
                Grid.SetColumnSpan(_legend, 1);
                Grid.SetRowSpan(GaugesPlaceHolder, 2);
                Grid.SetColumnSpan(GaugesPlaceHolder, 1);
                Grid.SetColumnSpan(ControlTitle, 1);
                
            }
            else
            {
                _legend.ItemsSource = LegendItems;
                _legend.HorizontalAlignment = HorizontalAlignment.Center;
                Grid.SetColumn(_legend, 0);
                Grid.SetRow(_legend, 2);
                Grid.SetColumnSpan(_legend, 2);
                Grid.SetRowSpan(_legend, 1);
                Grid.SetRowSpan(GaugesPlaceHolder, 1);
                Grid.SetColumnSpan(GaugesPlaceHolder, 2);
                Grid.SetColumnSpan(ControlTitle, 2);
            }
        }

        private void InitializeChart()
        {
            // Skip the chart if no sources are given
            if (_viewModel.Sources == null || _viewModel.Sources.Count <= 0)
            {
                return;
            }
            var columnCounter = 0;
            var gaugeCounter = 0;

            //creates one gauge control per unique IAxisViewModel for each visible source with parameters
            var visibleSources = _viewModel.Sources.Where(source => source.IsVisible && source.Parameters != null && source.Parameters.Count > 0);
            var groupedGaugeSourceCollection = GroupSourcesByAxis(visibleSources).ToList();

            #region first loop through group gauge source collection 

            // This must be set before any limit line is added, because AddLimitLine and the range
            // callbacks fired by its bindings read it.
            EnumEddType = _viewModel.EnumEddType;
            foreach (Tuple<Ui.ViewModel.IAxisViewModel, List<Ui.ViewModel.IChartSourceViewModel>> sourceGroup in groupedGaugeSourceCollection)
            {
                var panel = CreateGaugePanel();
                var header = CreateGaugeHeader(sourceGroup, groupedGaugeSourceCollection.Count);
                var gauge = CreateGaugeControl(sourceGroup.Item1);

                panel.Children.Add(header);
                panel.Children.Add(gauge);

                Grid.SetRow(header, 0);
                Grid.SetRow(gauge, 1);
                GaugesPlaceHolder.Children.Add(panel);
                Grid.SetColumn(panel, columnCounter++);

                gaugeCounter++;

                // Each gauge gets a fresh shared list before its ranges are bound, since the
                // two-sequence layout clears and refills it for that scale.
                _lineTypeSourceCollection = new List<KeyValuePair<double, LineTypeT>>();

                //adding the pointers and ranges to the gauges
                foreach (Ui.ViewModel.IChartSourceViewModel gaugeSource in sourceGroup.Item2)
                {
                    var lineType = gaugeSource.LineType;
                    // The four limit kinds become ranges. Any other line type, including none,
                    // becomes needles.
                    if (lineType is LineTypeT lt && (lt == LineTypeT.LowLowLimit || lt == LineTypeT.HighHighLimit ||
                            lt == LineTypeT.LowLimit || lt == LineTypeT.HighLimit))
                    {
                        AddLimitLine(gaugeSource, gauge);
                    }
                    else
                    {
                        AddDataLine(gaugeSource, gauge);
                    }
                }
            }
            #endregion
            // One column per gauge, matching the column indices assigned to the panels above.
            GaugesPlaceHolder.Columns = gaugeCounter;
            UpdateLegendPlacement(gaugeCounter);

        }

        private void UninitializeChart()
        {
            if (_legend != null)
            {
                // The legend is detached from the items before they are disposed below.
                _legend.ItemsSource = null;
                ControlPlaceHolder.Children.Remove(_legend);
                _legend = null;
            }

            foreach (var legend in _legendItems)
            {
                // The legend items are the binding sources of the pointers and ranges, so they are
                // disposed together with the gauges that are cleared below.
                legend.Dispose();
            }

            _legendItems.Clear();
            _defaultLineColorIndex = 0;

            GaugesPlaceHolder.Children.Clear();
            _initialized = false;
        }

		public void Dispose()
		{
			// Teardown comes first, then the handler is removed. _disposed makes any ChartUpdated
			// that still arrives return without rebuilding.
			UninitializeChart();
			_viewModel.ChartUpdated -= OnChartUpdated;
			_disposed = true;
		}
	}
}
