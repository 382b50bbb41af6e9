/*
 * Displays a live time chart for an IChartViewModel in three modes, strip, scope and sweep, with
 * one Syncfusion series per chart parameter. The first ChartUpdated event builds the time axis and
 * the series. After that, notifications from the sources and their parameters add, remove, retype
 * and restyle series, and move them between value axes obtained from an AxesManager. Each
 * ChartRefreshed event samples every parameter at one timestamp and appends or overwrites points
 * according to the chart type. A parameter's Tag holds its series, a series' Tag holds its
 * parameter, and a source's Tag holds its axis view; the handlers find related objects through
 * these tags. Dispose detaches from the sources, releases the axes and clears all series.
 */
namespace Fdi.Ui.View.SyncFusion.Chart
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using Fdi.Ui.DataModel;
    using Fdi.Ui.View.SyncFusion;
    using Fdi.Ui.View.SyncFusion.Common;
    using Fdi.Ui.ViewModel;
    using Syncfusion.UI.Xaml.Charts;
    using ResourceKey = Fdi.Ui.View.ResourceKey;

    /// <summary>
    /// Interaction logic for ChartView.
    /// </summary>
    public partial class ChartView : ContentControl, IDisposable
    {
        /// <summary>
        /// Zoom in icon image source property.
        /// </summary>
        public static readonly DependencyProperty ZoomInIconImageSourceProperty = DependencyProperty.Register(
            "ZoomInIconImageSource",
            typeof(ImageSource),
            typeof(ChartView),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Zoom out icon image source property.
        /// </summary>
        public static readonly DependencyProperty ZoomOutIconImageSourceProperty = DependencyProperty.Register(
            "ZoomOutIconImageSource",
            typeof(ImageSource),
            typeof(ChartView),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Reset icon image source property.
        /// </summary>
        public static readonly DependencyProperty ResetIconImageSourceProperty = DependencyProperty.Register(
            "ResetIconImageSource",
            typeof(ImageSource),
            typeof(ChartView),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Enable panning property.
        /// </summary>
        public static readonly DependencyProperty EnablePanningProperty = DependencyProperty.Register(
            "EnablePanning",
            typeof(bool),
            typeof(ChartView),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Enable pinch zooming property.
        /// </summary>
        public static readonly DependencyProperty EnablePinchZoomingProperty = DependencyProperty.Register(
            "EnablePinchZooming",
            typeof(bool),
            typeof(ChartView),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Supplies the sources, chart type, Length, CycleTime and zoom callback, and is also the
        /// DataContext for the XAML bindings.
        /// </summary>
        private readonly IChartViewModel _viewModel;
        /// <summary>
        /// Hands out value-axis views for a source's VerticalAxis. Every CreateAxisOrAddReference
        /// call in this class is matched by a RemoveReference when the source's series go away or
        /// the view is disposed.
        /// </summary>
        private readonly AxesManager _axesManager;
        /// <summary>
        /// Set after the first ChartUpdated so that the axis and series are built only once.
        /// </summary>
        private bool _isChartInitialized;
        /// <summary>
        /// Passed by ref to Palette on every line color lookup, so the palette can carry a position
        /// from one series to the next; it is reset to 0 in UninitializeChart.
        /// </summary>
        private int _defaultLineColorIndex;
        /// <summary>
        /// Passed by ref to Palette on every dash pattern lookup, and reset to 0 in
        /// UninitializeChart like the color index.
        /// </summary>
        private int _defaultLineTypeIndex;
        /// <summary>
        /// Number of points in each sweep series: Length divided by CycleTime, plus one. It is set
        /// only for sweep charts, in InitializePrimaryAxis.
        /// </summary>
        private int _sweepLength;
        /// <summary>
        /// Slot in each sweep series that the next refresh overwrites; it wraps to 0 when it
        /// reaches _sweepLength.
        /// </summary>
        private int _sweepIndex;
        /// <summary>
        /// Becomes true at the first wrap of _sweepIndex; from then on every sweep refresh draws
        /// the marker.
        /// </summary>
        private bool _startSweepingData;
        /// <summary>
        /// True once every sweep series has been filled with _sweepLength placeholder points.
        /// Series added after that are padded by InitializeSweepDataSeries.
        /// </summary>
        private bool _isSweepChartDataInitialized;
        /// <summary>
        /// True while the strip axis' visible range ends more than one second before the actual
        /// maximum; while it is set, the view stops following new data.
        /// </summary>
        private bool _userSrcolledToHistory;
        /// <summary>
        /// Set the first time a strip refresh pushes the axis maximum forward. From then on, range
        /// changes pin the visible minimum to Length milliseconds before the actual maximum.
        /// </summary>
        private bool _isStripPrimaryAxisModified;
        /// <summary>
        /// Maximum number of points kept in each strip series; once a series holds this many, its
        /// oldest point is dropped.
        /// </summary>
        private const int STRIP_CHART_BUFFER_SIZE = 86400;
        private const int FONT_SIZE = 10;
        /// <summary>
        /// Tolerance used when comparing the visible end of the strip axis with the actual maximum,
        /// so small differences between OLE Automation dates do not count as the user scrolling
        /// back.
        /// </summary>
        private readonly TimeSpan _oADateTimeComparisionCompareEpsilon = new TimeSpan(0, 0, 0, 1); // 1 second.

        /// <summary>
        /// Makes the control look up its default style under its own type, and gives it a white
        /// background unless a style or a local value overrides it.
        /// </summary>
        static ChartView()
        {
            Type type = typeof(ChartView);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            BackgroundProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(Brushes.White));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartView"/> class.
        /// </summary>
        /// <param name="viewModel"> The view model. </param>
        public ChartView(IChartViewModel viewModel)
        {
            // The language comes from the view model's culture and is set before
            // InitializeComponent, so the XAML elements are created under that culture.
            var xamlLanguage = System.Windows.Markup.XmlLanguage.GetLanguage(viewModel.CurrentCulture.Name);
            this.SetValue(LanguageProperty, xamlLanguage);
            this.InitializeComponent();
            // The localized toolbar texts are read from the view model once, at construction.
            this.InitializeLocalizedText(viewModel);

            // IMPORTANT: DEFAULT X-AXIS IS CREATED FOR EACH CHART.
            // Temp fix hide corrupted default x axis.
            this.HideDefaultXAxis();

            // Set data context
            this.DataContext = viewModel;
            this._viewModel = viewModel;
            // The axes manager receives the chart control, OnZoomCompletion as its zoom callback,
            // and this control's dispatcher.
            this._axesManager = new AxesManager(this._chartControl, this.OnZoomCompletion, this.Dispatcher);

            // Binding representation elements
            this._chartHeader.SetBinding(TextBlock.TextProperty, new Binding("Label"));
            // The legend is docked on the right and starts with the normal template;
            // OnHeightChanged swaps in the small template for very small charts.
            this._chartControl.Legend = new ChartLegend()
            {
                Visibility = Visibility.Visible,
                DockPosition = ChartDock.Right,
                ItemTemplate = this.FindResource("LegendTemplate") as DataTemplate
            };

            // Bind behavior properties.
            BindingOperations.SetBinding(
                this._chartZoomBehaviour, ChartZoomPanBehavior.EnablePanningProperty, new Binding() { Path = new PropertyPath("EnablePanning"), Source = this });

            // Panning and pinch zooming on the zoom behaviour follow this control's EnablePanning
            // and EnablePinchZooming properties, which default to true and false.
            BindingOperations.SetBinding(
                this._chartZoomBehaviour, ChartZoomPanBehavior.EnablePinchZoomingProperty, new Binding() { Path = new PropertyPath("EnablePinchZooming"), Source = this });

            // Bind events
            viewModel.ChartUpdated += (s, e) => this.OnChartUpdated();
            // ChartUpdated builds the chart once. ChartRefreshed adds one round of samples. A
            // Height change restyles the header, toolbar, legend and margins.
            viewModel.ChartRefreshed += (s, e) => this.OnChartDataRefreshed();
            viewModel.PropertyChanged += (s, e) =>
            {
                // Only Height changes are handled here; other property names fall through.
                if (e.PropertyName == "Height")
                {
                    this.OnHeightChanged();
                }
            };
        }

        /// <summary>
        /// Gets zoom in text.
        /// </summary>
        public string ZoomInText { get; private set; }

        /// <summary>
        /// Gets zoom out text.
        /// </summary>
        public string ZoomOutText { get; private set; }

        /// <summary>
        /// Gets reset zoom text.
        /// </summary>
        public string ResetZoomText { get; private set; }

        /// <summary>
        /// Gets or sets zoom in icon image source.
        /// </summary>
        public ImageSource ZoomInIconImageSource
        {
            get { return (ImageSource)this.GetValue(ZoomInIconImageSourceProperty); }
            set { this.SetValue(ZoomInIconImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets zoom out icon image source.
        /// </summary>
        public ImageSource ZoomOutIconImageSource
        {
            get { return (ImageSource)this.GetValue(ZoomOutIconImageSourceProperty); }
            set { this.SetValue(ZoomOutIconImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets reset icon image source.
        /// </summary>
        public ImageSource ResetIconImageSource
        {
            get { return (ImageSource)this.GetValue(ResetIconImageSourceProperty); }
            set { this.SetValue(ResetIconImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable panning.
        /// </summary>
        public bool EnablePanning
        {
            get { return (bool)this.GetValue(EnablePanningProperty); }
            set { this.SetValue(EnablePanningProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable pinch zooming.
        /// </summary>
        public bool EnablePinchZooming
        {
            get { return (bool)this.GetValue(EnablePinchZoomingProperty); }
            set { this.SetValue(EnablePinchZoomingProperty, value); }
        }

        /// <summary>
        /// Fills the three toolbar texts from their ResourceKey entries through the shared
        /// localizer, using the view model for the lookup.
        /// </summary>
        private void InitializeLocalizedText(IChartViewModel viewModel)
        {
            this.ZoomInText = Common.Localizer.GetLocalizedString(viewModel, ResourceKey.ZoomInTextkey);
            this.ZoomOutText = Common.Localizer.GetLocalizedString(viewModel, ResourceKey.ZoomOutTextKey);
            this.ResetZoomText = Common.Localizer.GetLocalizedString(viewModel, ResourceKey.ResetZoomTextKey);
        }

        /// <summary>
        /// Hides the chart's current primary axis and its grid lines, and does nothing when there
        /// is no primary axis. It runs at construction, whenever the chart is left with no series,
        /// and on dispose. Adding a source or a parameter makes the axis visible again.
        /// </summary>
        private void HideDefaultXAxis()
        {
            if (this._chartControl.PrimaryAxis != null)
            {
                this._chartControl.PrimaryAxis.Visibility = Visibility.Hidden;
                this._chartControl.PrimaryAxis.ShowGridLines = false;
            }
        }

        /// <summary>
        /// Switches between a compact layout for SizeT.XXX_SMALL and the normal layout. Compact
        /// means an 8 pt header, the small toolbar and legend, and a 2 px top margin. Normal means
        /// a 12 pt header and a 4 px margin. Both branches set the axis label format to hh:mm:ss
        /// with no rotation, which replaces the h:mm:ss format set in InitializePrimaryAxis.
        /// </summary>
        private void OnHeightChanged()
        {
            if (this._viewModel.Height == SizeT.XXX_SMALL)
            {
                this._chartHeader.FontSize = 8;
                this.ToolBar.Content = this.FindResource("SmallToolBar");
                (this._chartControl.Legend as ChartLegend).ItemTemplate = this.FindResource("SmallLegendTemplate") as DataTemplate;
                this._chartControl.Margin = new Thickness(0, 2, 0, 0);
                if (this._chartControl.PrimaryAxis != null)
                {
                    this._chartControl.PrimaryAxis.LabelFormat = "hh:mm:ss";
                    this._chartControl.PrimaryAxis.LabelRotationAngle = 0;
                }
            }
            else
            {
                this._chartHeader.FontSize = 12;
                this.ToolBar.Content = this.FindResource("NormalToolBar");
                (this._chartControl.Legend as ChartLegend).ItemTemplate = this.FindResource("LegendTemplate") as DataTemplate;
                this._chartControl.Margin = new Thickness(0, 4, 0, 0);
                if (this._chartControl.PrimaryAxis != null)
                {
                    this._chartControl.PrimaryAxis.LabelFormat = "hh:mm:ss";
                    this._chartControl.PrimaryAxis.LabelRotationAngle = 0;
                }
            }
        }

        /// <summary>
        /// Runs InitializeChart only on the first ChartUpdated; later events return without
        /// rebuilding the axis or the series.
        /// </summary>
        private void OnChartUpdated()
        {
            if (!this._isChartInitialized)
            {
                this.InitializeChart();
                this._isChartInitialized = true;
            }
        }

        /// <summary>
        /// Initializes the chart.
        /// </summary>
        private void InitializeChart()
        {
            // The time axis is set first. That way, the check at the end of InitializeChartSeries
            // hides this new axis, not the default one, when no series were created.
            this.InitializePrimaryAxis();
            this.InitializeChartSeries();
        }

        /// <summary>
        /// Initializes the primary axis.
        /// </summary>
        private void InitializePrimaryAxis()
        {
            // Every chart type gets the localized time text as its axis header.
            string header = Common.Localizer.GetLocalizedString(this._viewModel, ResourceKey.TimeTextKey);
            ChartAxisBase2D axis = null;
            // Strip axes get a resizable scroll bar and report range changes to
            // PrimaryAxis_ActualRangeChanged. Scope axes are plain date-time axes whose range
            // HandleScopeDataUpdate sets. Sweep charts use a category axis, so points are placed
            // by index and the marker position is a slot number.
            switch (this._viewModel.Type)
            {
                case ChartTypeT.Strip:
                    axis = new DateTimeAxis()
                    {
                        EnableScrollBar = true,
                        EnableScrollBarResizing = true,
                        EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Fit
                    };
                    axis.ActualRangeChanged += this.PrimaryAxis_ActualRangeChanged;
                    break;
                case ChartTypeT.Scope:
                    axis = new DateTimeAxis();
                    break;
                case ChartTypeT.Sweep:
                    axis = new CategoryAxis();
                    // Example: Length 10000 and CycleTime 500 give 10000 / 500 + 1 = 21 slots, one
                    // for each end of the window. The cast truncates, so Length 10000 and
                    // CycleTime 300 give 33 + 1 = 34 slots.
                    this._sweepLength = (int)((double)this._viewModel.Length / this._viewModel.CycleTime) + 1;
                    break;
            }

            // Any other chart type keeps the chart's existing primary axis.
            if (axis == null)
            {
                return;
            }

            // These settings apply to all three axis kinds; the label format is later replaced by
            // OnHeightChanged.
            axis.LabelFormat = "h:mm:ss";
            axis.Header = header;
            axis.FontSize = FONT_SIZE;
            axis.LabelRotationAngle = 0;
            axis.ShowGridLines = false;
            // Assigning PrimaryAxis replaces the axis that the constructor hid.
            this._chartControl.PrimaryAxis = axis;
        }

        /// <summary>
        /// Initializes the chart series.
        /// </summary>
        private void InitializeChartSeries()
        {
            // For each source with at least one parameter, one axis view is taken from the axes
            // manager and shared by all of the source's series. Each parameter gets its own
            // series, styled from the source, tied to that axis and added to the chart.
            foreach (IChartSourceViewModel source in this._viewModel.Sources)
            {
                // Initilize Series.
                if (source.Parameters != null && source.Parameters.Count > 0)
                {
                    // Set axis
                    IAxisViewBase axisView = this._axesManager.CreateAxisOrAddReference(source.VerticalAxis, true);
                    // The source's Tag keeps the axis view so that RemoveReference can release it
                    // later.
                    source.Tag = axisView;

                    foreach (IChartParameterViewModel parameter in source.Parameters)
                    {
                        XyDataSeries chartSeries = this.CreateChartSeries(source.LineType, parameter);
                        // parameter.Tag is set before UpdateChartSeries because every OnSeries
                        // handler finds the series through it.
                        parameter.Tag = chartSeries;
                        this.UpdateChartSeries(source, parameter);
                        chartSeries.YAxis = axisView.Axis;
                        // The series joins the chart only after its styling and axis have been
                        // set.
                        this._chartControl.Series.Add(chartSeries);
                    }
                }

                // Subscribe to changes.
                if (source.Parameters != null)
                {
                    // Sources with an empty but non-null Parameters collection are still
                    // subscribed, so parameters added later get series. Sources whose Parameters
                    // is null are never watched.
                    source.PropertyChanged += this.OnSourcePropertyChanged;
                    ((INotifyCollectionChanged)source.Parameters).CollectionChanged += this.OnSourceParametersChanged;
                }
            }

            ((INotifyCollectionChanged)this._viewModel.Sources).CollectionChanged += this.OnSourcesChanged;

            // IMPORTANT: DEFAULT X-AXIS IS CREATED AFTER BINGING THE FIRST 2D SERIES.
            // Temp fix hide corrupted default x axis.
            if (this._chartControl.Series.Count <= 0)
            {
                // Hides the new time axis when no source produced a series.
                this.HideDefaultXAxis();
            }
        }

        /// <summary>
        /// Releases the chart resources.
        /// </summary>
        public void Dispose()
        {
            this.UninitializeChart();
        }

        /// <summary>
        /// Unintializes the chart.
        /// </summary>
        private void UninitializeChart()
        {
            // Teardown runs in this order: the axes manager is flagged as disposing before any
            // reference is released; handlers are removed from the sources collection and from
            // each source; then the axis is hidden, the axes manager is disposed and all series
            // are cleared.
            if (this._viewModel.Sources != null)
            {
                this._axesManager.IsDisposing = true;

                // unsubscribe from changes.
                ((INotifyCollectionChanged)this._viewModel.Sources).CollectionChanged -= this.OnSourcesChanged;

                foreach (var source in this._viewModel.Sources)
                {
                    IAxisViewBase axisView = source.Tag as IAxisViewBase;
                    if (axisView != null)
                    {
                        // Releases the axis reference that was stored on the source when its
                        // series were created.
                        this._axesManager.RemoveReference(axisView);
                    }

                    if (source.Parameters != null)
                    {
                        ((INotifyCollectionChanged)source.Parameters).CollectionChanged -= this.OnSourceParametersChanged;
                    }

                    // PropertyChanged is also detached from sources whose Parameters is null;
                    // removing a handler that was never added has no effect.
                    source.PropertyChanged -= this.OnSourcePropertyChanged;
                }
            }

            // Remove default x axis.
            this.HideDefaultXAxis();

            // Dispose axes
            this._axesManager.Dispose();

            // Remove added series
            this._chartControl.Series.Clear();
            // Both palette indices go back to 0, the value they start with.
            this._defaultLineColorIndex = 0;
            this._defaultLineTypeIndex = 0;
        }

        /// <summary>
        /// Transparent sources get a scatter series and all others a line series. Each series gets
        /// its own empty observable collection of ChartDataValue, bound through its X and Y
        /// properties, and its Tag points back at the parameter. The refresh handlers find the
        /// collection again by casting ItemsSource.
        /// </summary>
        private XyDataSeries CreateChartSeries(LineTypeT? lineType, IChartParameterViewModel parameterViewModel)
        {
            XyDataSeries chartSeries;
            if (lineType.HasValue && lineType.Value == LineTypeT.Transparent)
            {
                chartSeries = new FastScatterBitmapSeries();
            }
            else
            {
                chartSeries = new FastLineBitmapSeries();
            }

            chartSeries.ShowTooltip = true;
            chartSeries.ShowEmptyPoints = false;

            ObservableCollection<ChartDataValue> data = new ObservableCollection<ChartDataValue>();
            chartSeries.XBindingPath = "X";
            chartSeries.YBindingPath = "Y";
            chartSeries.ItemsSource = data;
            chartSeries.Tag = parameterViewModel;
            return chartSeries;
        }

        /// <summary>
        /// Applies every source-level setting to one parameter's series. Line type is applied last;
        /// when it replaces the series, it re-applies the other settings to the replacement itself.
        /// </summary>
        private void UpdateChartSeries(IChartSourceViewModel sourceViewModel, IChartParameterViewModel parameterToAdd)
        {
            this.OnSeriesLabelChanged(sourceViewModel, parameterToAdd);
            this.OnSeriesHelpChanged(sourceViewModel, parameterToAdd);
            this.OnSeriesEmphasisChanged(sourceViewModel, parameterToAdd);
            this.OnSeriesVisibilityChnaged(sourceViewModel, parameterToAdd);
            this.OnSeriesLineColorChanged(sourceViewModel, parameterToAdd);
            this.OnSeriesLineTypeChanged(sourceViewModel, parameterToAdd);
        }

        /// <summary>
        /// A VerticalAxis change is handled once per source. Every other recognised property is
        /// applied to each of the source's parameters, and unrecognised names are ignored.
        /// </summary>
        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var source = sender as IChartSourceViewModel;
            if (source == null)
            {
                return;
            }

            if (args.PropertyName == "VerticalAxis")
            {
                this.OnSourceVerticalAxisChanged(source);
                return;
            }

            if (source.Parameters == null)
            {
                return;
            }

            foreach (var parameter in source.Parameters)
            {
                switch (args.PropertyName)
                {
                    case "Label":
                        this.OnSeriesLabelChanged(source, parameter);
                        break;

                    case "Help":
                        this.OnSeriesHelpChanged(source, parameter);
                        break;

                    case "LineColor":
                        this.OnSeriesLineColorChanged(source, parameter);
                        break;

                    case "LineType":
                        this.OnSeriesLineTypeChanged(source, parameter);
                        break;

                    case "Emphasis":
                        this.OnSeriesEmphasisChanged(source, parameter);
                        break;

                    case "IsVisible":
                        this.OnSeriesVisibilityChnaged(source, parameter);
                        break;
                }
            }
        }

        /// <summary>
        /// A source with exactly one parameter and a non-empty label shows the source label;
        /// otherwise the series label is bound to the parameter's own Label. Assigning the local
        /// value replaces any earlier binding. This is why the parameter-collection handler calls
        /// this again whenever the count crosses one.
        /// </summary>
        private void OnSeriesLabelChanged(IChartSourceViewModel source, IChartParameterViewModel parameter)
        {
            XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
            if (chartSeries == null)
            {
                return;
            }

            if (source.Parameters.Count == 1 && !string.IsNullOrEmpty(source.Label))
            {
                chartSeries.Label = source.Label;
                return;
            }

            Binding binding = new Binding() { Source = parameter, Path = new PropertyPath("Label") };
            chartSeries.SetBinding(XyDataSeries.LabelProperty, binding);
        }

        /// <summary>
        /// Follows the same rule as the label, for the tooltip: the source's Help when the source
        /// has only one parameter and Help is non-empty, otherwise a binding to the parameter's
        /// Help.
        /// </summary>
        private void OnSeriesHelpChanged(IChartSourceViewModel source, IChartParameterViewModel parameter)
        {
            XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
            if (chartSeries == null)
            {
                return;
            }

            if (source.Parameters.Count == 1 && !string.IsNullOrEmpty(source.Help))
            {
                chartSeries.ToolTip = source.Help;
                return;
            }

            Binding binding = new Binding() { Source = parameter, Path = new PropertyPath("Help") };
            chartSeries.SetBinding(XyDataSeries.ToolTipProperty, binding);
        }

        /// <summary>
        /// The series type must match the line type: Transparent needs a scatter series and every
        /// other type a line series. A mismatch is fixed by building a series of the other type on
        /// the same data collection, axis and parameter.
        /// </summary>
        private void OnSeriesLineTypeChanged(IChartSourceViewModel source, IChartParameterViewModel parameter)
        {
            FastLineBitmapSeries chartSeries = parameter.Tag as FastLineBitmapSeries;
            // Transparent with a line series: swap to a scatter series. Transparent with a scatter
            // series: the cast above returns null, so nothing changes.
            if (source.LineType == LineTypeT.Transparent)
            {
                if (chartSeries != null)
                {
                    FastScatterBitmapSeries newSeries = new FastScatterBitmapSeries();
                    newSeries.ShowTooltip = true;
                    newSeries.ShowEmptyPoints = true;
                    // The new series reuses the old collection, so the points already collected
                    // carry over.
                    newSeries.ItemsSource = chartSeries.ItemsSource;
                    newSeries.XBindingPath = "X";
                    newSeries.YBindingPath = "Y";

                    newSeries.Tag = parameter;
                    newSeries.YAxis = chartSeries.YAxis;

                    // The parameter's Tag must point at the new series before the handlers below
                    // run, because they all look the series up through it.
                    parameter.Tag = newSeries;

                    this.OnSeriesLabelChanged(source, parameter);
                    this.OnSeriesHelpChanged(source, parameter);
                    this.OnSeriesEmphasisChanged(source, parameter);
                    this.OnSeriesVisibilityChnaged(source, parameter);
                    this.OnSeriesLineColorChanged(source, parameter);
                    // The old series leaves the chart before the replacement is added.
                    this.TryRemoveSeries(chartSeries);
                    this._chartControl.Series.Add(newSeries);
                }

                return;
            }

            // Not transparent, but there is no line series: a scatter series is converted to a
            // line series in the same way, and a parameter with no series makes this return.
            if (chartSeries == null)
            {
                FastScatterBitmapSeries chartScatterSeries = parameter.Tag as FastScatterBitmapSeries;
                if (chartScatterSeries == null)
                {
                    return;
                }

                FastLineBitmapSeries newSeries = new FastLineBitmapSeries();
                newSeries.ShowTooltip = true;
                newSeries.ShowEmptyPoints = true;
                newSeries.ItemsSource = chartScatterSeries.ItemsSource;
                newSeries.Tag = parameter;
                newSeries.YAxis = chartScatterSeries.YAxis;
                newSeries.XBindingPath = "X";
                newSeries.YBindingPath = "Y";

                chartSeries = newSeries;
                parameter.Tag = chartSeries;

                this.OnSeriesLabelChanged(source, parameter);
                this.OnSeriesHelpChanged(source, parameter);
                this.OnSeriesEmphasisChanged(source, parameter);
                this.OnSeriesVisibilityChnaged(source, parameter);
                this.OnSeriesLineColorChanged(source, parameter);
                this.TryRemoveSeries(chartScatterSeries);
                this._chartControl.Series.Add(chartSeries);
            }

            // Line series, whether new or existing, get the dash pattern for the source's line
            // type from the palette, with the shared line-type index passed by ref.
            chartSeries.StrokeDashArray = Palette.GetStrokeArrayForLineType(source.LineType, ref this._defaultLineTypeIndex);
        }

        private void OnSeriesEmphasisChanged(IChartSourceViewModel source, IChartParameterViewModel parameter)
        {
            XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
            if (chartSeries == null)
            {
                return;
            }

            // Emphasised sources draw at thickness 4, all others at 2.
            chartSeries.StrokeThickness = source.Emphasis ? 4 : 2;
        }

        /// <summary>
        /// A hidden source hides all of its series outright. A visible source lets each series
        /// follow its parameter's IsVisible through a binding.
        /// </summary>
        private void OnSeriesVisibilityChnaged(IChartSourceViewModel source, IChartParameterViewModel parameter)
        {
            XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
            if (chartSeries == null)
            {
                return;
            }

            if (!source.IsVisible)
            {
                chartSeries.IsSeriesVisible = false;
                return;
            }

            Binding binding = new Binding() { Source = parameter, Path = new PropertyPath("IsVisible") };
            chartSeries.SetBinding(XyDataSeries.IsSeriesVisibleProperty, binding);
        }

        private void OnSeriesLineColorChanged(IChartSourceViewModel source, IChartParameterViewModel parameter)
        {
            XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
            if (chartSeries == null)
            {
                return;
            }

            // Every call goes through Palette with the shared color index, including each
            // re-application after a line type swap.
            chartSeries.Interior = Palette.GetLineColor(source.LineColor, ref this._defaultLineColorIndex);
        }

        /// <summary>
        /// Releases the old axis view first, then takes one for the new VerticalAxis and moves all
        /// of the source's series onto it. With no parameters it returns right after the release,
        /// leaving Tag unchanged.
        /// </summary>
        private void OnSourceVerticalAxisChanged(IChartSourceViewModel source)
        {
            IAxisViewBase oldAxisView = source.Tag as IAxisViewBase;
            if (oldAxisView != null)
            {
                this._axesManager.RemoveReference(oldAxisView);
            }

            if (source.Parameters == null || source.Parameters.Count <= 0)
            {
                return;
            }

            IAxisViewBase newAxisView = this._axesManager.CreateAxisOrAddReference(source.VerticalAxis, false);
            foreach (IChartParameterViewModel parameter in source.Parameters)
            {
                XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
                if (chartSeries != null)
                {
                    chartSeries.YAxis = newAxisView.Axis;
                }
            }

            source.Tag = newAxisView;
        }

        /// <summary>
        /// Handles sources added to or removed from the view model after initialization. Replace
        /// runs both branches: series for the new items are created first, then those of the old
        /// items are removed. Any other action reaches only the final check.
        /// </summary>
        private void OnSourcesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
            {
                // A new source may bring series, so the time axis hidden earlier is shown again.
                this._chartControl.PrimaryAxis.Visibility = Visibility.Visible;

                foreach (var newItem in args.NewItems)
                {
                    var source = newItem as IChartSourceViewModel;
                    if (source != null)
                    {
                        if (source.Parameters != null && source.Parameters.Count > 0)
                        {
                            // Set axis
                            IAxisViewBase axisView = this._axesManager.CreateAxisOrAddReference(source.VerticalAxis, false);
                            source.Tag = axisView;

                            foreach (IChartParameterViewModel parameter in source.Parameters)
                            {
                                XyDataSeries chartSeries = this.CreateChartSeries(source.LineType, parameter);
                                parameter.Tag = chartSeries;
                                // On a sweep chart, the new series is padded to the same slots as
                                // the existing series before it joins the chart, because the sweep
                                // refresh writes by index.
                                if (this._viewModel.Type == ChartTypeT.Sweep)
                                {
                                    this.InitializeSweepDataSeries(chartSeries);
                                }

                                this.UpdateChartSeries(source, parameter);
                                chartSeries.YAxis = axisView.Axis;
                                this._chartControl.Series.Add(chartSeries);
                            }
                        }

                        // As in InitializeChartSeries, a source whose Parameters is null is never
                        // watched.
                        if (source.Parameters != null)
                        {
                            ((INotifyCollectionChanged)source.Parameters).CollectionChanged += this.OnSourceParametersChanged;
                            source.PropertyChanged += this.OnSourcePropertyChanged;
                        }
                    }
                }
            }

            if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
            {
                // For each removed source: release its axis view, take each parameter's series out
                // of the chart, and detach the handlers. Parameter Tags are left as they are.
                foreach (var oldItem in args.OldItems)
                {
                    var source = oldItem as IChartSourceViewModel;
                    if (source != null)
                    {
                        IAxisViewBase axisView = source.Tag as IAxisViewBase;
                        if (axisView != null)
                        {
                            this._axesManager.RemoveReference(axisView);
                        }

                        if (source.Parameters != null)
                        {
                            foreach (IChartParameterViewModel parameter in source.Parameters)
                            {
                                XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
                                if (chartSeries != null)
                                {
                                    this.TryRemoveSeries(chartSeries);
                                }
                            }

                            ((INotifyCollectionChanged)source.Parameters).CollectionChanged -= this.OnSourceParametersChanged;
                            source.PropertyChanged -= this.OnSourcePropertyChanged;
                        }
                    }
                }
            }

            // IMPORTANT: DEFAULT X-AXIS IS CREATED AFTER BINGING THE FIRST 2D SERIES.
            // Temp fix hide corrupted default x axis.
            if (this._chartControl.Series.Count <= 0)
            {
                this.HideDefaultXAxis();
            }
        }

        /// <summary>
        /// Keeps one source's series in step with its Parameters collection. The owning source is
        /// found by comparing collection references, so the sender must be the same
        /// ReadOnlyObservableCollection instance that the source exposes.
        /// </summary>
        private void OnSourceParametersChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ReadOnlyObservableCollection<IChartParameterViewModel> sourceParameters = sender as ReadOnlyObservableCollection<IChartParameterViewModel>;
            if (sourceParameters == null)
            {
                return;
            }

            IChartSourceViewModel source = this._viewModel.Sources.FirstOrDefault(sourceVm => sourceVm.Parameters == sourceParameters);
            if (source == null)
            {
                return;
            }

            // The axis reference follows whether the source has parameters: the first parameter
            // takes a reference, and the last removal releases it and clears Tag.
            IAxisViewBase axisView = source.Tag as IAxisViewBase;
            if (axisView == null)
            {
                if (source.Parameters.Count > 0)
                {
                    axisView = this._axesManager.CreateAxisOrAddReference(source.VerticalAxis, false);
                    source.Tag = axisView;
                }
            }
            else if (source.Parameters.Count == 0)
            {
                this._axesManager.RemoveReference(axisView);
                source.Tag = null;
            }

            // Removed parameters lose their series and have their Tag cleared, so adding the same
            // parameter again creates a fresh series.
            if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (var oldItem in args.OldItems)
                {
                    var parameter = oldItem as IChartParameterViewModel;
                    if (parameter != null)
                    {
                        XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
                        if (chartSeries != null)
                        {
                            this.TryRemoveSeries(chartSeries);
                            parameter.Tag = null;
                        }
                    }
                }

                // When a removal leaves a single parameter, that parameter's series switches to
                // the source's label and help. For example, removing one of two parameters leaves
                // Count at 1.
                if (args.Action == NotifyCollectionChangedAction.Remove && source.Parameters.Count == 1)
                {
                    this.OnSeriesLabelChanged(source, source.Parameters[0]);
                    this.OnSeriesHelpChanged(source, source.Parameters[0]);
                }
            }

            if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
            {
                this._chartControl.PrimaryAxis.Visibility = Visibility.Visible;

                // When an Add takes a source from one parameter to more, the parameter that was
                // alone goes back to its own label and help. For example, one existing parameter
                // plus two new ones gives Count 3, and 3 - 2 = 1 selects this case.
                if (args.Action == NotifyCollectionChangedAction.Add && ((sourceParameters.Count - args.NewItems.Count) == 1))
                {
                    foreach (var parameter in sourceParameters)
                    {
                        if (!args.NewItems.Contains(parameter))
                        {
                            this.OnSeriesLabelChanged(source, parameter);
                            this.OnSeriesHelpChanged(source, parameter);
                        }
                    }
                }

                foreach (var newItem in args.NewItems)
                {
                    var parameter = newItem as IChartParameterViewModel;
                    // Parameters that already have a Tag keep their existing series, so no second
                    // series is created for them.
                    if (parameter != null && parameter.Tag == null)
                    {
                        XyDataSeries chartSeries = this.CreateChartSeries(source.LineType, parameter);
                        parameter.Tag = chartSeries;
                        if (this._viewModel.Type == ChartTypeT.Sweep)
                        {
                            this.InitializeSweepDataSeries(chartSeries);
                        }

                        this.UpdateChartSeries(source, parameter);
                        chartSeries.YAxis = axisView.Axis;
                        this._chartControl.Series.Add(chartSeries);
                    }
                }
            }

            // IMPORTANT: DEFAULT X-AXIS IS CREATED AFTER BINGING THE FIRST 2D SERIES.
            // Temp fix hide corrupted default x axis.
            if (this._chartControl.Series.Count <= 0)
            {
                this.HideDefaultXAxis();
            }
        }

        /// <summary>
        /// Pads a sweep series created after the sweep slots were filled. Before that point it does
        /// nothing, because InitializeSweepChartData fills every series on the next refresh.
        /// </summary>
        private void InitializeSweepDataSeries(XyDataSeries sfChartSeries)
        {
            if (!this._isSweepChartDataInitialized)
            {
                return;
            }

            // With no series in the chart, the sweep starts over: index 0, no marker, and the
            // slots are rebuilt on the next refresh, which then also covers this new series.
            if (this._chartControl.Series == null || this._chartControl.Series.Count <= 0)
            {
                this._sweepIndex = 0;
                this._startSweepingData = false;
                this._isSweepChartDataInitialized = false;
                return;
            }

            // The new series is not in the chart yet, so Series[0] is an existing series, and its
            // X values define the slots.
            var firstSeries = this._chartControl.Series[0];
            var referenceData = firstSeries.ItemsSource as ObservableCollection<ChartDataValue>;
            if (referenceData == null || referenceData.Count <= 0)
            {
                return;
            }

            var currentData = sfChartSeries.ItemsSource as ObservableCollection<ChartDataValue>;
            if (currentData != null)
            {
                // IMPORTANT :
                // WHILE REGISTERING DATA FOR THE FIRST TIME WE ADD "double.NaN" VALUES SO THAT THE MINIMUM X VALUES OF ALL THE SERIES IS SAPPED.
                foreach (var item in referenceData)
                {
                    // Each slot gets the reference X with a NaN Y, so the new series has as many
                    // points as the reference series and data[_sweepIndex] stays in range for it.
                    currentData.Add(new ChartDataValue(item.X, double.NaN));
                }
            }
        }

        /// <summary>
        /// Takes one sample for every series at a single timestamp, so all series in a refresh
        /// share the same X. The changes are wrapped between BeginInit and EndInit on the chart.
        /// </summary>
        private void OnChartDataRefreshed()
        {
            this._chartControl.BeginInit();
            DateTime now = System.DateTime.Now;
            switch (this._viewModel.Type)
            {
                case ChartTypeT.Scope:
                    this.HandleScopeDataUpdate(now);
                    break;

                case ChartTypeT.Sweep:
                    this.HandleSweepDataUpdate(now);
                    break;

                case ChartTypeT.Strip:
                    this.HandleStripDataUpdate(now);
                    break;
            }

            this._chartControl.EndInit();
        }

        /// <summary>
        /// The first sweep refresh fills every series with _sweepLength NaN points. After that,
        /// each refresh overwrites slot _sweepIndex in every series with the current time and
        /// value, then moves to the next slot.
        /// </summary>
        private void HandleSweepDataUpdate(DateTime now)
        {
            if (!this._isSweepChartDataInitialized)
            {
                this.InitializeSweepChartData(now);
            }

            // Wraps to slot 0. For example, with 21 slots the refreshes write slots 0 to 20; the
            // 22nd refresh writes slot 0 again and turns the marker on.
            if (this._sweepIndex >= this._sweepLength)
            {
                this._sweepIndex = 0;
                this._startSweepingData = true;
            }

            foreach (var source in this._viewModel.Sources)
            {
                if (source.Parameters != null)
                {
                    foreach (var parameter in source.Parameters)
                    {
                        XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
                        if (chartSeries != null)
                        {
                            ObservableCollection<ChartDataValue> data = chartSeries.ItemsSource as ObservableCollection<ChartDataValue>;
                            if (data != null)
                            {
                                // The new point replaces the slot instead of being added, so a
                                // sweep series never grows past the slots it was given.
                                data[this._sweepIndex] = new ChartDataValue(now, this.GetParameterValue(parameter));
                            }
                        }
                    }
                }
            }

            if (this._startSweepingData)
            {
                // The marker sits on the slot just written, which holds the newest values, while
                // later slots still show the previous pass.
                this.DrawSweepMarker();
            }

            this._sweepIndex++;
        }

        /// <summary>
        /// The scope window spans Length milliseconds, starting at the first sample. When a sample
        /// falls past the window's end, all series are cleared and a new window starts at that
        /// sample, so each pass is drawn from empty.
        /// </summary>
        private void HandleScopeDataUpdate(DateTime now)
        {
            var axis = this._chartControl.PrimaryAxis as DateTimeAxis;
            if (axis == null)
            {
                return;
            }

            // The first sample only sets the window; history is cleared only when an existing
            // maximum has been passed.
            if (!axis.Maximum.HasValue || !axis.Minimum.HasValue || now > axis.Maximum.Value)
            {
                if (axis.Maximum.HasValue)
                {
                    if (now > axis.Maximum.Value)
                    {
                        this.ClearChartHistory();
                    }
                }

                // Example: at 12:00:00 with Length 5000 the window is 12:00:00 to 12:00:05. A
                // sample at 12:00:05.1 clears the data and opens a window from 12:00:05.1 to
                // 12:00:10.1.
                axis.Maximum = now.AddMilliseconds(this._viewModel.Length);
                axis.Minimum = now;
            }

            foreach (var source in this._viewModel.Sources)
            {
                if (source.Parameters != null)
                {
                    foreach (var parameter in source.Parameters)
                    {
                        XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
                        if (chartSeries != null)
                        {
                            ObservableCollection<ChartDataValue> data = chartSeries.ItemsSource as ObservableCollection<ChartDataValue>;
                            if (data != null)
                            {
                                // Scope points are only appended; the clear at the window's end
                                // keeps each series to one window.
                                data.Add(new ChartDataValue(now, this.GetParameterValue(parameter)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The strip axis starts as a window of Length milliseconds from the first sample. Each
        /// later sample that passes the maximum moves the maximum one CycleTime beyond it, while
        /// PrimaryAxis_ActualRangeChanged keeps only the latest Length visible.
        /// </summary>
        private void HandleStripDataUpdate(DateTime now)
        {
            var axis = this._chartControl.PrimaryAxis as DateTimeAxis;
            if (axis == null)
            {
                return;
            }

            if (!axis.Maximum.HasValue || !axis.Minimum.HasValue)
            {
                axis.Maximum = now.AddMilliseconds(this._viewModel.Length);
                axis.Minimum = now;
            }
            else if (now > axis.Maximum.Value)
            {
                this._isStripPrimaryAxisModified = true;
                // CycleTime is cast to whole milliseconds here, so any fraction is dropped.
                axis.Maximum = now + new TimeSpan(0, 0, 0, 0, (int)this._viewModel.CycleTime);
            }

            foreach (var source in this._viewModel.Sources)
            {
                if (source.Parameters != null)
                {
                    foreach (IChartParameterViewModel parameter in source.Parameters)
                    {
                        XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
                        if (chartSeries != null)
                        {
                            var data = chartSeries.ItemsSource as ObservableCollection<ChartDataValue>;
                            if (data != null)
                            {
                                // Once a series holds STRIP_CHART_BUFFER_SIZE points, its oldest
                                // point is dropped and the axis minimum moves to the new first
                                // point. Every full series sets the minimum in turn, so the last
                                // one processed wins.
                                if (data.Count >= STRIP_CHART_BUFFER_SIZE)
                                {
                                    data.RemoveAt(0);
                                    axis.Minimum = data[0].X;
                                }

                                data.Add(new ChartDataValue(now, this.GetParameterValue(parameter)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties every series' data collection; it runs when a scope sample passes the window's
        /// end.
        /// </summary>
        private void ClearChartHistory()
        {
            foreach (var source in this._viewModel.Sources)
            {
                if (source.Parameters != null)
                {
                    foreach (var parameter in source.Parameters)
                    {
                        XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
                        if (chartSeries != null)
                        {
                            ObservableCollection<ChartDataValue> data = chartSeries.ItemsSource as ObservableCollection<ChartDataValue>;
                            if (data != null)
                            {
                                data.Clear();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws sweep marker.
        /// </summary>
        private void DrawSweepMarker()
        {
            // The marker is a one-pixel blue strip line. On the category axis, Start is a slot
            // index, not a time.
            ChartStripLine stripLine = new ChartStripLine()
            {
                IsPixelWidth = true,
                Width = 1,
                Start = this._sweepIndex,
                LabelAngle = 270,
                Background = Brushes.Blue,
                BorderBrush = Brushes.Blue,
                Label = "",
                LabelVerticalAlignment = VerticalAlignment.Bottom,
                BorderThickness = new Thickness(0)
            };

            // Existing strip lines are cleared first, so only one marker shows at a time.
            if (this._chartControl.PrimaryAxis != null)
            {
                this._chartControl.PrimaryAxis.StripLines.Clear();
                this._chartControl.PrimaryAxis.StripLines.Add(stripLine);
            }
        }

        /// <summary>
        /// INITILIZES DATA FOR ALL GRAPH.
        /// </summary>
        /// <param name="now"> The now. </param>
        private void InitializeSweepChartData(DateTime now)
        {
            // Each series gets _sweepLength points with NaN Y, whose X starts at now and steps by
            // CycleTime. Example: 21 slots and a CycleTime of 500 give X values from now to now
            // plus 10 seconds.
            foreach (var source in this._viewModel.Sources)
            {
                if (source.Parameters != null)
                {
                    foreach (var parameter in source.Parameters)
                    {
                        XyDataSeries chartSeries = parameter.Tag as XyDataSeries;
                        if (chartSeries != null)
                        {
                            ObservableCollection<ChartDataValue> data = chartSeries.ItemsSource as ObservableCollection<ChartDataValue>;
                            if (data != null)
                            {
                                double milliseconds = 0;
                                for (int i = 0; i < this._sweepLength; i++)
                                {
                                    data.Add(new ChartDataValue(now.AddMilliseconds(milliseconds), double.NaN));
                                    milliseconds += this._viewModel.CycleTime;
                                }
                            }
                        }
                    }
                }
            }

            // This flag lets InitializeSweepDataSeries pad series that are added later.
            this._isSweepChartDataInitialized = true;
        }

        private double GetParameterValue(IChartParameterViewModel parameter)
        {
            // Only parameters whose ChangeState is Modified or NotModified report their value;
            // every other state yields NaN.
            return (parameter.ChangeState == ChangeState.Modified || parameter.ChangeState == ChangeState.NotModified) ? parameter.Value : double.NaN;
        }

        /// <summary>
        /// Callback from the axes manager after a zoom. The view model's PerformZoom gets an error
        /// handler that does nothing with the exception passed to it.
        /// </summary>
        private void OnZoomCompletion()
        {
            this._viewModel.PerformZoom(ex => { });
        }

        /// <summary>
        /// The zoom, zoom-out and reset buttons forward straight to the axes manager.
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            this._axesManager.ZoomIn();
        }

        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            this._axesManager.ZoomOut();
        }

        private void ZoomReset_Click(object sender, RoutedEventArgs e)
        {
            this._axesManager.ResetZoom();
        }

        /// <summary>
        /// Runs on each range change of the strip axis. While the user scrolls, or after they have
        /// scrolled back, it checks whether the visible end is still more than one second before
        /// the actual maximum; if it is, the range is left alone. Otherwise, once a refresh has
        /// moved the maximum, the visible minimum is pinned Length milliseconds before the actual
        /// maximum.
        /// </summary>
        private void PrimaryAxis_ActualRangeChanged(object sender, ActualRangeChangedEventArgs e)
        {
            if (e.IsScrolling || this._userSrcolledToHistory)
            {
                if (this._chartControl.PrimaryAxis == null)
                {
                    // Without a primary axis, the history flag is cleared.
                    this._userSrcolledToHistory = false;
                    return;
                }

                // Example: an actual maximum of 12:00:10 and a visible end of 12:00:05 give
                // 12:00:06 < 12:00:10, so the user is in history. A visible end of 12:00:09.5
                // gives 12:00:10.5, which is not earlier, so following resumes.
                var visibleMaximum = DateTime.FromOADate(this._chartControl.PrimaryAxis.VisibleRange.End);
                this._userSrcolledToHistory = (visibleMaximum + this._oADateTimeComparisionCompareEpsilon) < ((DateTime)e.ActualMaximum);
            }

            if (this._userSrcolledToHistory)
            {
                // Don't auto scroll until user is scrolled to present time.
                return;
            }

            // Example: an actual maximum of 12:01:00 and Length 60000 put the visible minimum at
            // 12:00:00.
            if (this._isStripPrimaryAxisModified)
            {
                // We can't set visible maximum. Since more accurate maximum is only be known inside this event.
                e.VisibleMinimum = (DateTime)e.ActualMaximum - new TimeSpan(0, 0, 0, 0, (int)this._viewModel.Length);
            }
        }

        /// <summary>
        /// Removes a series from the chart, returning false when the series was not there or the
        /// removal threw.
        /// </summary>
        private bool TryRemoveSeries(XyDataSeries series)
        {
            try
            {
                return this._chartControl.Series.Remove(series);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
