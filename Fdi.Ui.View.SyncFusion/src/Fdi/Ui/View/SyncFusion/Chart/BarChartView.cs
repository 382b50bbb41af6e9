/*
 * Builds one or more bar or column charts from a chart view model and rebuilds them from scratch
 * each time the view model raises ChartUpdated. Visible sources that share a vertical axis by name
 * go into one chart, and each source with no vertical axis gets a default-axis chart of its own.
 * During a build, visible data parameters are stored as bar segments in each Chart's Tag list, and
 * limit-line sources become strip lines on the value axis. Once all sources are grouped, each Tag
 * list is turned into a single series, then headers, label widths, the items control and the
 * legend are set. Teardown detaches handlers and disposes series, axes, strip lines and data
 * items, and charts without a fixed min/max keep their axis range fitted to parameter values as
 * they change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.View.SyncFusion.Common;
using Fdi.Ui.ViewModel;
using Syncfusion.Windows.Chart;

namespace Fdi.Ui.View.SyncFusion.Chart
{
	using Chart = Syncfusion.Windows.Chart.Chart;

	/// <summary>
	/// Interaction logic for BarChartView.xaml
	/// </summary>
	public partial class BarChartView : ContentControl, IDisposable
	{
		private readonly IChartViewModel _viewModel;
		/// <summary>
		/// Set at the end of a build so the next ChartUpdated tears the old charts down first;
		/// cleared again by a completed teardown.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Once set by Dispose, later ChartUpdated events no longer build anything.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// Limit lines from every chart in the current build; they feed the legend and are disposed
		/// on teardown.
		/// </summary>
		private readonly List<LimitLineDisplayItem> _limitLineDisplayItems = new List<LimitLineDisplayItem>();
		/// <summary>
		/// One entry per chart in the current build; this list becomes the ItemsSource of
		/// BarChartItemsControl.
		/// </summary>
		private readonly List<ChartDisplayItem> _renderedCharts = new List<ChartDisplayItem>();
		/// <summary>
		/// Running index into the default palette, passed by ref to Palette.GetLineColor; resetting
		/// it on teardown makes each rebuild assign default colors from the same starting point.
		/// </summary>
		private int _defaultLineColorIndex;

		static BarChartView()
		{
			Type type = typeof(BarChartView);
			// The default style is looked up by this type's key, and the background defaults to
			// white unless set otherwise.
			DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
			BackgroundProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(Brushes.White));
		}

		public BarChartView(IChartViewModel viewModel)
		{
			var culture = System.Windows.Markup.XmlLanguage.GetLanguage(viewModel.CurrentCulture.Name);
			// Language is set before InitializeComponent so that bindings and formatting inside
			// the view use the view model's culture.
			this.SetValue(LanguageProperty, culture);
			this._viewModel = viewModel;
			this.InitializeComponent();
			this.DataContext = viewModel;
			// The constructor builds no charts; nothing is shown until the first ChartUpdated, and
			// Dispose removes this handler.
			viewModel.ChartUpdated += this.OnChartUpdated;
		}

		private void OnChartUpdated(object sender, EventArgs e)
		{
			if (this._disposed)
			{
				return;
			}
			// A rebuild must start from empty lists, because InitializeBarChart only appends to
			// them.
			if (this._initialized)
			{
				this.UninitializeChart();
			}
			this.InitializeBarChart();
		}

		private void InitializeBarChart()
		{
			foreach (var source in this._viewModel.Sources)
			{
				// Sources with no parameters or that are hidden produce no chart, segment or limit
				// line.
				if (source.Parameters != null && source.Parameters.Count > 0 && source.IsVisible)
				{
					// Lookup is by axis Name, so sources A and B that both use an axis named
					// "Pressure" land in one chart; a source with no axis gets null here and
					// always a new default-axis chart.
					ChartDisplayItem chart = source.VerticalAxis != null ? this._renderedCharts.FirstOrDefault(x => x.VerticalAxisViewModel != null && x.VerticalAxisViewModel.Name == source.VerticalAxis.Name) : null;
					if (chart == null)
					{
						chart = source.VerticalAxis == null ? this.CreateDefaultAxisChart(source) : this.CreateChart(source);
						this._renderedCharts.Add(chart);
					}
					chart.AddSource(source);
					// Line types from LowLimit to HighHighLimit count as limit lines and become
					// strip lines instead of bar segments.
					if (source.LineType.HasValue && source.LineType.Value >= LineTypeT.LowLimit && source.LineType.Value <= LineTypeT.HighHighLimit)
					{
						this.AddLimitLine(chart, source);
					}
					else
					{
						this.AddDataSeries(chart.Chart, source);
					}
				}
			}
			// Order matters: series are created from the Tag lists first, headers then read the
			// sources added above, and the label widths need the series and their DataSource
			// counts to exist.
			this.UpdateChartsSegments();
			this.UpdateChartHeaders();
			this.AdjustBarSegmentLabelWidths();
			this.BarChartItemsControl.ItemsSource = this._renderedCharts;
			if (this._limitLineDisplayItems.Count > 0)
			{
				this.Legend.Visibility = Visibility.Visible;
				// The legend lists the data item behind each limit line.
				this.Legend.ItemsSource = this._limitLineDisplayItems.Select(x => x.LimitLineData);
			}
			else
			{
				this.Legend.Visibility = Visibility.Collapsed;
			}
			this._initialized = true;
		}

		private void UninitializeChart()
		{
			// Any exception during teardown is written to the view model trace and not rethrown;
			// the steps after the failing point then don't run.
			try
			{
				// Both controls are unbound before their charts and data items are disposed.
				Legend.ItemsSource = null;
				BarChartItemsControl.ItemsSource = null;
				foreach (ChartDisplayItem chartDisplayItem in this._renderedCharts)
				{
					Chart chart = chartDisplayItem.Chart;
					// Builds create exactly one area with at most one series, so only that shape
					// is taken apart piece by piece.
					if (chart.Areas != null && chart.Areas.Count == 1 && chart.Areas[0] != null)
					{
						if (chart.Areas[0].Series != null && chart.Areas[0].Series.Count == 1 && chart.Areas[0].Series[0] != null)
						{
							// The data items are disposed while the collection is still reachable,
							// just before the series lets go of it.
							DisposeChartSeriesDataSourceItems(chart.Areas[0].Series[0].DataSource);
							chart.Areas[0].Series[0].DataSource = null;
							chart.Areas[0].Series[0].Dispose();
							chart.Areas[0].Series.Clear();
						}
						this.DisposeAxis(chart.Areas[0].PrimaryAxis);
						this.DisposeAxis(chart.Areas[0].SecondaryAxis);
						chart.Areas[0].PrimaryAxis = null;
						chart.Areas[0].SecondaryAxis = null;
						chart.Areas[0].Dispose();
						chart.Areas.Clear();
					}
					// ChartLoaded is static, so the same delegate added at creation can be removed
					// here.
					chart.Loaded -= ChartLoaded;
					chart.Dispose();
					chartDisplayItem.Dispose();
				}
				foreach (LimitLineDisplayItem limitLineDisplayItem in this._limitLineDisplayItems)
				{
					// The data item is disposed first, then the display item unhooks its Value
					// listener from it.
					limitLineDisplayItem.LimitLineData.Dispose();
					limitLineDisplayItem.Dispose();
				}
				this._renderedCharts.Clear();
				this._limitLineDisplayItems.Clear();
				this._defaultLineColorIndex = 0;
				this._initialized = false;
			}
			catch (Exception e)
			{
				_viewModel.Trace(
					TraceEventTypes.Error,
					string.Empty,
					"Fails to dispose BarChartView. Exception: " + e?.ToString() + "; Messgae: " + e.Message);
			}
		}

		private static void DisposeChartSeriesDataSourceItems(object dataSource)
		{
			// Only the collection type assigned by this view is handled; any other DataSource is
			// left alone.
			if (dataSource is ObservableCollection<ChartSeriesDataItem> dataItems)
			{
				foreach (ChartSeriesDataItem dataItem in dataItems)
				{
					dataItem.Dispose();
				}
			}
		}

		private void DisposeAxis(ChartAxis axis)
		{
			if (axis != null)
			{
				if (axis.StripLines != null)
				{
					// These include the limit lines added by AddLimitLine.
					foreach (ChartStripLine stripLine in axis.StripLines)
					{
						stripLine.Dispose();
					}
					axis.StripLines.Clear();
				}
				axis.Dispose();
			}
		}

		public void Dispose()
		{
			// Teardown runs first while the handlers are still attached, and the flag then blocks
			// any later ChartUpdated.
			this.UninitializeChart();
			this._viewModel.ChartUpdated -= this.OnChartUpdated;
			this._disposed = true;
		}

		/// <summary>
		/// Used for sources without a vertical axis: the value axis has no header, and passing true
		/// with a null axis view model makes ChartDisplayItem fit the range to the plotted values.
		/// </summary>
		private ChartDisplayItem CreateDefaultAxisChart(IChartSourceViewModel source)
		{
			Chart chart = new Chart
			{
				Tag = new List<BarSegmentItemToRender>()
			};
			chart.Areas.Add(new ChartArea());
			chart.Loaded += ChartLoaded;
			ChartAxis axis = new ChartAxis
			{
				ValueType = ChartValueType.Double,
				IsAutoSetRange = false
			};
			if (this._viewModel.Type == ChartTypeT.HorizontalBar)
			{
				axis.EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Shift;
			}
			// When the creating source is a limit line, a hidden category axis is added so the
			// chart can show strip lines without a series.
			if (IsLimitLine(source))
			{
				this.AdjustAxesForChartWithLimitLinesOnly(chart, axis);
			}
			else
			{
				// The value axis becomes SecondaryAxis, and the area's own PrimaryAxis is left as
				// the category axis the series later binds to.
				chart.Areas[0].SecondaryAxis = axis;
			}
			return new ChartDisplayItem(chart, axis, null, true);
		}

		private ChartDisplayItem CreateChart(IChartSourceViewModel source)
		{
			var verticalAxis = source.VerticalAxis;
			ChartAxis axis = this.CreateChartAxis(verticalAxis);
			Chart chart = new Chart
			{
				Tag = new List<BarSegmentItemToRender>()
			};
			chart.Areas.Add(new ChartArea());
			// The limit-only layout is chosen only if no other source in the whole Sources list,
			// visible or not, uses the same axis name while not being a limit line.
			if (IsLimitLine(source) && !this._viewModel.Sources.Any(x => (x != source && x.VerticalAxis?.Name == verticalAxis.Name && IsLimitLine(x) == false)))
			{
				this.AdjustAxesForChartWithLimitLinesOnly(chart, axis);
			}
			else
			{
				chart.Areas[0].SecondaryAxis = axis;
			}

			// A fixed range needs both bounds and Min < Max; otherwise the last constructor
			// argument makes ChartDisplayItem fit the range to the data.
			var hasMinMax = verticalAxis.Minimum.HasValue && verticalAxis.Maximum.HasValue && verticalAxis.Minimum.Value < verticalAxis.Maximum.Value;
			if (hasMinMax)
			{
				double minValue, maxValue;
				if (!verticalAxis.Linear)
				{
					// A logarithm is undefined for values of zero or below, so such bounds are
					// raised to 0.1: Min −5 and Max 1000 give a base-10 range of 0.1 to 1000.
					minValue = verticalAxis.Minimum.Value <= 0 ? 0.1 : verticalAxis.Minimum.Value;
					maxValue = verticalAxis.Maximum.Value <= 0 ? 0.1 : verticalAxis.Maximum.Value;
					axis.ValueType = ChartValueType.Logarithmic;
					axis.LogarithmicBase = 10;
					axis.LabelLogarithmicFormat = LogarithmicType.Number;
					axis.LogarithmicRange = new DoubleRange(minValue, maxValue);
				}
				else
				{
					minValue = verticalAxis.Minimum.Value;
					maxValue = verticalAxis.Maximum.Value;
					axis.ValueType = ChartValueType.Double;
					axis.Range = new DoubleRange(minValue, maxValue);
				}
				// The primary axis origin is placed at the lower bound of the value range, the
				// same as AdjustAxisMinMax does for fitted ranges.
				chart.Areas[0].PrimaryAxis.Origin = minValue;
			}
			chart.Loaded += ChartLoaded;
			return new ChartDisplayItem(chart, axis, verticalAxis, !hasMinMax);
		}

		private ChartAxis CreateChartAxis(IAxisViewModel verticalAxis)
		{
			// The header trims with an ellipsis on one line, and its tooltip shows the axis view
			// model.
			TextBlock textBlock = new TextBlock
			{
				Text = verticalAxis.AxisLabel,
				ToolTip = new CustomToolTip() { Content = verticalAxis },
				TextTrimming = TextTrimming.CharacterEllipsis,
				TextWrapping = TextWrapping.NoWrap
			};
			var axis = new ChartAxis
			{
				Header = textBlock,
				HeaderAlignment = ChartAlignment.Center,
				IsAutoSetRange = false
			};
			if (this._viewModel.Type == ChartTypeT.HorizontalBar)
			{
				axis.EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Shift;
			}
			return axis;
		}

		private static bool IsLimitLine(IChartSourceViewModel source)
		{
			// The comparisons rely on the enum order of the limit types; with a null LineType the
			// lifted comparisons yield false.
			return source.LineType >= LineTypeT.LowLimit
				   && source.LineType <= LineTypeT.HighHighLimit;
		}

		private void AdjustAxesForChartWithLimitLinesOnly(Chart chart, ChartAxis verticalAxis)
		{
			// The hidden category axis only fills the other axis slot; the value axis is
			// PrimaryAxis for horizontal bars and SecondaryAxis for vertical ones.
			ChartAxis secondaryAxis = new ChartAxis
			{
				ValueType = ChartValueType.Category,
				IsAutoSetRange = false,
				AxisVisibility = Visibility.Hidden
			};
			if (this._viewModel.Type == ChartTypeT.HorizontalBar)
			{
				chart.Areas[0].SecondaryAxis = secondaryAxis;
				chart.Areas[0].PrimaryAxis = verticalAxis;
			}
			else
			{
				chart.Areas[0].PrimaryAxis = secondaryAxis;
				chart.Areas[0].SecondaryAxis = verticalAxis;
			}
		}

		private void AddDataSeries(Chart chart, IChartSourceViewModel source)
		{
			if (source.Parameters == null || source.Parameters.Count <= 0)
			{
				return;
			}
			(chart.Tag as List<BarSegmentItemToRender>).AddRange(source.Parameters
				.Where(parameter => parameter.IsVisible)
				.Select(parameter => this.CreateBarSegmentItem(source, parameter))
			);
		}

		private BarSegmentItemToRender CreateBarSegmentItem(IChartSourceViewModel source, IChartParameterViewModel parameter)
		{
			// Small views use a fixed font size of 10; others use the control's FontSize.
			var fontSize = this._viewModel.Height == SizeT.SMALL ? 10 : this.FontSize;
			var lineColor = Palette.GetLineColor(source.LineColor, ref this._defaultLineColorIndex);
			// A Transparent line type keeps the stroke color but drops the fill.
			var fillColor = source.LineType == LineTypeT.Transparent ? Brushes.Transparent : lineColor;
			return new BarSegmentItemToRender(new ChartSeriesDataItem(source, parameter, lineColor, false, fontSize), lineColor, fillColor);
		}

		private void AddLimitLine(ChartDisplayItem chartDisplayItem, IChartSourceViewModel source)
		{
			// Only parameter 0 of a limit-line source is drawn, and only when both it and the
			// source are visible.
			if (source.Parameters == null || source.Parameters.Count <= 0 || !source.Parameters[0].IsVisible || !source.IsVisible)
			{
				return;
			}
			var fontSize = this._viewModel.Height == SizeT.SMALL ? 10 : this.FontSize;
			var colorBrush = Palette.GetLineColor(source.LineColor, ref this._defaultLineColorIndex);
			var dataItem = new ChartSeriesDataItem(source, source.Parameters[0], colorBrush, true, fontSize);
			// The line is 1.5 pixels wide and placed at the limit's value; LimitLineDisplayItem
			// moves Start whenever that value changes.
			var stripLine = new ChartStripLine
			{
				IsPixelWidth = true,
				Width = 1.5,
				Start = dataItem.Value,
				StartFromAxis = false,
				Offset = 0.0,
				Interior = colorBrush
			};
			var limitLineDisplayItem = new LimitLineDisplayItem(dataItem, stripLine);
			chartDisplayItem.VerticalAxis.StripLines.Add(limitLineDisplayItem.LimitLine);
			this._limitLineDisplayItems.Add(limitLineDisplayItem);
		}

		private static void ChartLoaded(object sender, RoutedEventArgs args)
		{
			// Static so that UninitializeChart can detach the same handler.
			Chart chart = sender as Chart;
			if (chart == null)
			{
				return;
			}
			//Invalidate after at least one data source has been set
			if (chart.Areas == null || chart.Areas.Count <= 0 || chart.Areas[0] == null || chart.Areas[0].Series == null ||
				chart.Areas[0].Series.Count <= 0 || chart.Areas[0].Series[0] == null)
			{
				return;
			}
			chart.Areas[0].Series[0].Invalidate();
		}

		private void UpdateChartsSegments()
		{
			foreach (ChartDisplayItem chartDisplayItem in this._renderedCharts)
			{
				Chart chart = chartDisplayItem.Chart;
				object tag = chart.Tag;
				// The Tag holds the segment list only from chart creation until this point.
				chart.Tag = null;
				var barSegments = tag as List<BarSegmentItemToRender>;
				if (barSegments.Count > 0)
				{
					// Only charts with segments get a series, so limit-only charts stay without
					// one.
					this.AddChartSerieIfRequired(chart);
					var chartSeries = chart.Areas[0].Series[0];
					var dataItems = barSegments.Select(segment => segment.SeriesDataItem);
					var fillColor = barSegments.Select(segment => segment.FillColor);
					var lineColor = barSegments.Select(segment => segment.LineColor);
					if (this._viewModel.Type == ChartTypeT.HorizontalBar)
					{
						// For horizontal bars the data, fill and stroke sequences are reversed
						// together, keeping each segment matched to its colors by index.
						chartSeries.DataSource = new ObservableCollection<ChartSeriesDataItem>(dataItems.Reverse());
						chartSeries.CustomPalette = fillColor.Reverse().ToArray();
						chartSeries.CustomStrokePalette = lineColor.Reverse().ToArray();
					}
					else
					{
						chartSeries.DataSource = new ObservableCollection<ChartSeriesDataItem>(dataItems);
						chartSeries.CustomPalette = fillColor.ToArray();
						chartSeries.CustomStrokePalette = lineColor.ToArray();
					}
				}
			}
		}

		private void UpdateChartHeaders()
		{
			// A single chart with a blank header gets none; otherwise every chart gets a header
			// block, even one with empty text.
			if (this._renderedCharts.Count == 1 && string.IsNullOrWhiteSpace(this._renderedCharts[0].Header))
			{
				return;
			}
			foreach (var item in this._renderedCharts)
			{
				var header = new TextBlock
				{
					Text = item.Header,
					TextTrimming = TextTrimming.CharacterEllipsis,
					FontSize = this.FontSize,
					FontFamily = this.FontFamily,
					FontStyle = this.FontStyle,
					FontWeight = this.FontWeight,
					FontStretch = this.FontStretch,
					ToolTip = new CustomToolTip() { Content = new LabelHelpToolTipViewModel(item.Header, item.Help) },
					Margin = new Thickness(0, 0, 0, 8)
				};
				// The tooltip also shows while the header is disabled.
				ToolTipService.SetShowOnDisabled(header, true);

				item.Chart.Areas[0].GridHeader = header;
				item.Chart.Areas[0].GridHeaderAlignment = HorizontalAlignment.Center;
			}
		}

		private void AddChartSerieIfRequired(Chart chart)
		{
			// The series is created once per chart: X binds to Label and Y to Value, and ColorEach
			// with custom palettes colors each point from the arrays set in UpdateChartsSegments.
			if (chart.Areas[0].Series.Count == 0)
			{
				DataTemplate dataTemplate = this._viewModel.Type == ChartTypeT.HorizontalBar
					? this.FindResource("BarTemplate") as DataTemplate
					: this.FindResource("ColumnTemplate") as DataTemplate;
				ChartSeries chartSeries = new ChartSeries
				{
					BindingPathX = "Label",
					BindingPathsY = new string[] { "Value" },
					Type = this._viewModel.Type == ChartTypeT.HorizontalBar ? ChartTypes.Bar : ChartTypes.Column,
					Template = dataTemplate,
					DataSource = new ObservableCollection<ChartSeriesDataItem>(),
					StrokePalette = ChartColorPalette.Custom,
					ColorEach = true,
					Palette = ChartColorPalette.Custom,
					XAxis = chart.Areas[0].PrimaryAxis
				};
				chart.Areas[0].Series.Add(chartSeries);
				if (this._viewModel.Type == ChartTypeT.VerticalBar)
				{
					// Only column charts trim intersecting axis labels.
					chartSeries.XAxis.IntersectAction = ChartLabelIntersectAction.Trim;
				}
				chartSeries.XAxis.LabelTemplate = this._viewModel.Type == ChartTypeT.HorizontalBar
					? this.FindResource("HorizontalBarChartAxisLabelTemplate") as DataTemplate
					: this.FindResource("VerticalBarChartAxisLabelTemplate") as DataTemplate;
			}
		}

		private void AdjustBarSegmentLabelWidths()
		{
			if (this._viewModel.Type == ChartTypeT.HorizontalBar)
			{
				this.AdjustLabelWidthOfHorizontalBarCharts();
			}
			else
			{
				this.AdjustLabelWidthOfVerticalBarCharts();
			}
		}

		private void AdjustLabelWidthOfHorizontalBarCharts()
		{
			if (this._renderedCharts.Count <= 0)
			{
				return;
			}
			// Each chart gets an equal share of the width and the labels get 40% of it: 600 wide
			// with 3 charts gives 200 each and a label width of 80.
			double availableWidthForBarChartView = this.CalculateAvailableWidthForBarChartView();
			double width = availableWidthForBarChartView / this._renderedCharts.Count;
			var labelWidth = 0.4 * width;
			foreach (var item in this._renderedCharts)
			{
				var chart = item.Chart;
				if (chart.Areas[0].Series.Count == 1)
				{
					chart.Areas[0].Series[0].XAxis.LabelWidth = labelWidth;
				}
			}
		}

		private void AdjustLabelWidthOfVerticalBarCharts()
		{
			if (this._renderedCharts.Count <= 0)
			{
				return;
			}
			int chartsCount = this._renderedCharts.Count;
			// Each chart's share, less 5, is split across its segments: 600 wide with 2 charts
			// gives 295, and with 5 segments each label is 59 wide.
			double availableWidthForBarChartView = this.CalculateAvailableWidthForBarChartView() / chartsCount;
			availableWidthForBarChartView -= 5;
			foreach (var item in this._renderedCharts)
			{
				var chart = item.Chart;
				if (chart.Areas[0].Series.Count == 1)
				{
					var chartSeries = chart.Areas[0].Series[0];
					var segmentsCount = (chartSeries.DataSource as ObservableCollection<ChartSeriesDataItem>).Count;
					chartSeries.XAxis.LabelWidth = availableWidthForBarChartView / segmentsCount;
				}
			}
		}

		/// <summary>
		/// Calculates the available width for a bar chart. Because the chart will be displayed in a ContentControl replacing
		/// just the visibility of a <see cref="View.Common.NumericView"/> and the view model will be reused, the view can't set
		/// a width directly at it's root element.
		/// This can only be done in the constructor and would have no effect on re-rendering the chart.
		/// The ContentControl has no width .
		/// So the width available for the chart is calculated via the column span, the maximum available columns and the
		/// <see cref="UidLayoutSettings"/> from the parent view model.
		/// </summary>
		/// <returns>The width available for a bar chart.</returns>
		private double CalculateAvailableWidthForBarChartView()
		{
			// Width is span × (MinimumColumnWidth + MaximumGroupNesting − GroupNesting): span 2,
			// minimum width 200, maximum nesting 3 and nesting 1 give 2 × 202 = 404.
			int columsSpawn = ColumnSpanForEddWidth(this._viewModel.Width);
			UidLayoutContext layoutContext = this._viewModel.ParentViewModel.LayoutContext;
			UidLayoutSettings layoutSettings = this._viewModel.LayoutSettings;
			double availableWidthInUnit = layoutSettings.MinimumColumnWidth + (layoutSettings.MaximumGroupNesting - layoutContext.GroupNesting);
			return columsSpawn * availableWidthInUnit;
		}

		/// <summary>
		/// Gets the column span for <see cref="SizeT"/> width value.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <returns>The column span.</returns>
		private static int ColumnSpanForEddWidth(SizeT width)
		{
			// LARGE, MEDIUM, SMALL and any unlisted value map to 1, X_LARGE to 2 and XX_LARGE to
			// 3.
			switch (width)
			{
				case SizeT.LARGE:
					return 1;
				default:
				case SizeT.MEDIUM: // Fall Through is intended
				case SizeT.SMALL:  // Fall Through is intended
					return 1;
				case SizeT.X_LARGE:
					return 2;
				case SizeT.XX_LARGE:
					return 3;
			}
		}

		/// <summary>
		/// Holds a segment's data item and colors until its chart's series exists; fields are
		/// read-only once constructed.
		/// </summary>
		private class BarSegmentItemToRender
		{
			private readonly ChartSeriesDataItem _seriesDataItem;
			private readonly Brush _lineColor;
			private readonly Brush _fillColor;

			public BarSegmentItemToRender(ChartSeriesDataItem seriesDataItem, Brush lineColor, Brush fillColor)
			{
				this._seriesDataItem = seriesDataItem;
				this._lineColor = lineColor;
				this._fillColor = fillColor;
			}

			public ChartSeriesDataItem SeriesDataItem
			{
				get { return this._seriesDataItem; }
			}

			public Brush LineColor
			{
				get { return this._lineColor; }
			}

			public Brush FillColor
			{
				get { return this._fillColor; }
			}
		}

		/// <summary>
		/// Pairs a chart with its value axis and the sources drawn in it; when the range is fitted
		/// to the data, it re-fits on every parameter Value change.
		/// </summary>
		internal class ChartDisplayItem : IDisposable
		{
			private readonly Chart _chart;
			private readonly ChartAxis _verticalAxis;
			private readonly IAxisViewModel _verticalAxisViewModel;
			private readonly bool _determineAxisRangeFromPlot;
			private readonly List<IChartSourceViewModel> _associatedSources = new List<IChartSourceViewModel>();

			public ChartDisplayItem(Chart chart, ChartAxis verticalAxis, IAxisViewModel verticalAxisViewModel, bool determineAxisRangeFromPlot)
			{
				this._chart = chart;
				this._verticalAxis = verticalAxis;
				this._verticalAxisViewModel = verticalAxisViewModel;
				this._determineAxisRangeFromPlot = determineAxisRangeFromPlot;
			}

			public Chart Chart
			{
				get { return this._chart; }
			}

			public IAxisViewModel VerticalAxisViewModel
			{
				get { return this._verticalAxisViewModel; }
			}

			public ChartAxis VerticalAxis
			{
				get { return this._verticalAxis; }
			}

			/// <summary>
			/// Two or more sources show the axis label, and one source with several parameters
			/// shows the source label; one source with one parameter has no header.
			/// </summary>
			public string Header
			{
				get
				{
					if (this._associatedSources.Count > 1)
					{
						return this._verticalAxisViewModel.Label;
					}
					if (this._associatedSources[0].Parameters.Count > 1)
					{
						return this._associatedSources[0].Label;
					}
					return string.Empty;
				}
			}

			public string Help
			{
				get
				{
					if (this._associatedSources.Count > 1)
					{
						return this._verticalAxisViewModel.Help;
					}
					if (this._associatedSources[0].Parameters.Count > 1)
					{
						return this._associatedSources[0].Help;
					}
					return string.Empty;
				}
			}

			/// <summary>
			/// The range is re-fitted as soon as the source joins; for a limit line with a visible
			/// first parameter, only that parameter is watched, and otherwise every visible
			/// parameter is.
			/// </summary>
			public void AddSource(IChartSourceViewModel source)
			{
				this._associatedSources.Add(source);
				if (this._determineAxisRangeFromPlot)
				{
					this.AdjustAxisMinMax();
					if (BarChartView.IsLimitLine(source) && source.Parameters[0].IsVisible)
					{
						source.Parameters[0].PropertyChanged += this.OnParameterPropertyChanged;
						return;
					}
					foreach (var item in source.Parameters)
					{
						if (item.IsVisible)
						{
							item.PropertyChanged += this.OnParameterPropertyChanged;
						}
					}
				}
			}

			private void OnParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == nameof(IChartParameterViewModel.Value))
				{
					this.AdjustAxisMinMax();
				}
			}

			private void AdjustAxisMinMax()
			{
				// Starting at 0 and 1 keeps zero in the range and the top at least 1, whatever the
				// values are.
				double minValue = 0;
				double maxValue = 1;
				foreach (var viewModel in this._associatedSources)
				{
					for (int index = 0; index < viewModel.Parameters.Count; index++)
					{
						// Limit-line sources contribute only their first two parameters.
						if (BarChartView.IsLimitLine(viewModel) && index > 1)
						{
							break;
						}
						var parameter = viewModel.Parameters[index];
						// NaN and infinite values are ignored.
						if (!double.IsNaN(parameter.Value) && !double.IsInfinity(parameter.Value))
						{
							if (parameter.Value < 0 && minValue > parameter.Value)
							{
								minValue = parameter.Value;
							}
							if (maxValue < parameter.Value)
							{
								maxValue = parameter.Value;
							}
						}
					}
				}
				if (minValue < 0)
				{
					minValue = minValue + (0.3 * minValue);
				}
				// Both ends are padded by 30%: values −10 and 50 give a range of −13 to 65, and a
				// single 0.5 gives 0 to 1.3.
				maxValue = maxValue + (0.3 * maxValue);
				this._verticalAxis.Range = new DoubleRange(minValue, maxValue);
				this._chart.Areas[0].PrimaryAxis.Origin = minValue;
			}

			public void Dispose()
			{
				if (this._determineAxisRangeFromPlot)
				{
					foreach (var viewModel in this._associatedSources)
					{
						for (var index = 0; index < viewModel.Parameters.Count; index++)
						{
							// Walks the same parameters as AdjustAxisMinMax to remove the Value
							// listener.
							if (BarChartView.IsLimitLine(viewModel) && index > 1)
							{
								break;
							}
							viewModel.Parameters[index].PropertyChanged -= this.OnParameterPropertyChanged;
						}
					}
				}
				this._associatedSources.Clear();
			}
		}

		/// <summary>
		/// Keeps a strip line's Start equal to its data item's Value until disposed.
		/// </summary>
		private class LimitLineDisplayItem : IDisposable
		{
			private readonly ChartSeriesDataItem _limitLineData;
			private readonly ChartStripLine _limitLine;

			public LimitLineDisplayItem(ChartSeriesDataItem limitLineData, ChartStripLine limitLine)
			{
				this._limitLineData = limitLineData;
				this._limitLine = limitLine;
				this._limitLineData.PropertyChanged += this.OnLimitLineDataPropertyChanged;
			}

			private void OnLimitLineDataPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == nameof(ChartSeriesDataItem.Value))
				{
					this._limitLine.Start = this._limitLineData.Value;
				}
			}

			public void Dispose()
			{
				this._limitLineData.PropertyChanged -= this.OnLimitLineDataPropertyChanged;
			}

			public ChartSeriesDataItem LimitLineData
			{
				get { return this._limitLineData; }
			}

			public ChartStripLine LimitLine
			{
				get { return this._limitLine; }
			}
		}
	}
}
