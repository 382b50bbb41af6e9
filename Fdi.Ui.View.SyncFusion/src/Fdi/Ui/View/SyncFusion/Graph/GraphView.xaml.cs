/*
 * Renders the waveforms of an IGraphViewModel on a Syncfusion chart and keeps the chart's series
 * and annotations in step with changes in the view model. The constructor applies the culture,
 * loads the localized strings, wires the zoom bindings and subscribes to the view model, but
 * nothing is plotted until the first GraphUpdated event builds the primary axis and every visible
 * waveform. Each waveform's Tag holds a WaveformUiInfo with its vertical axis view, colour, key
 * point series and data plot. That data plot is an XyDataSeries for XY and YT waveforms, or a list
 * of line annotations for HORIZONTAL and VERTICAL ones, and the handlers check which type it holds
 * before they restyle or remove it. Axis views are taken with CreateAxisOrAddReference and
 * released with RemoveReference on the AxesManager, and Dispose unsubscribes and tears everything
 * down.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.ComponentModel;

using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.View.SyncFusion.Chart;
using Fdi.Ui.View.SyncFusion.Common;
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.Chart;

using Syncfusion.UI.Xaml.Charts;
namespace Fdi.Ui.View.SyncFusion.Graph
{
    /// <summary>  
    /// Interaction logic for GraphView.xaml  
    /// </summary>  
    public partial class GraphView : ContentControl, IDisposable
    {
        /// <summary>
        /// The three icon properties default to null and are exposed as image sources through the
        /// wrappers below.
        /// </summary>
        public static readonly DependencyProperty ZoomInIconImageSourceProperty = DependencyProperty.Register("ZoomInIconImageSource", typeof(ImageSource), typeof(GraphView), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ZoomOutIconImageSourceProperty = DependencyProperty.Register("ZoomOutIconImageSource", typeof(ImageSource), typeof(GraphView), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ResetIconImageSourceProperty = DependencyProperty.Register("ResetIconImageSource", typeof(ImageSource), typeof(GraphView), new UIPropertyMetadata(null));
        /// <summary>
        /// EnablePanning defaults to true and EnablePinchZooming to false. The constructor binds
        /// both onto _graphZoomBehaviour, so setting them on the view changes how the chart's zoom
        /// behaviour responds.
        /// </summary>
        public static readonly DependencyProperty EnablePanningProperty = DependencyProperty.Register("EnablePanning", typeof(bool), typeof(GraphView), new UIPropertyMetadata(true));
        public static readonly DependencyProperty EnablePinchZoomingProperty = DependencyProperty.Register("EnablePinchZooming", typeof(bool), typeof(GraphView), new UIPropertyMetadata(false));

        public ImageSource ZoomInIconImageSource
        {
            get { return (ImageSource)GetValue(ZoomInIconImageSourceProperty); }
            set { SetValue(ZoomInIconImageSourceProperty, value); }
        }

        public ImageSource ZoomOutIconImageSource
        {
            get { return (ImageSource)GetValue(ZoomOutIconImageSourceProperty); }
            set { SetValue(ZoomOutIconImageSourceProperty, value); }
        }

        public ImageSource ResetIconImageSource
        {
            get { return (ImageSource)GetValue(ResetIconImageSourceProperty); }
            set { SetValue(ResetIconImageSourceProperty, value); }
        }

        public bool EnablePanning
        {
            get { return (bool)GetValue(EnablePanningProperty); }
            set { SetValue(EnablePanningProperty, value); }
        }

        public bool EnablePinchZooming
        {
            get { return (bool)GetValue(EnablePinchZoomingProperty); }
            set { SetValue(EnablePinchZoomingProperty, value); }
        }

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the implicit style keyed on GraphView
        /// rather than on ContentControl, and the Background for this type defaults to white.
        /// </summary>
        static GraphView()
        {
            var defaultStyleKeyPropertyMetaData = new FrameworkPropertyMetadata(typeof(GraphView));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GraphView), defaultStyleKeyPropertyMetaData);
            BackgroundProperty.OverrideMetadata(typeof(GraphView), new FrameworkPropertyMetadata(Brushes.White));
        }

        /// <summary>
        /// The localized text properties have private setters and raise no change notification, so
        /// they are filled before InitializeComponent builds the XAML that may read them.
        /// </summary>
        public GraphView(IGraphViewModel viewModel)
        {
            // The view model's culture name becomes the element's Language, which WPF uses as the
            // culture when bindings under this element format values.
            XmlLanguage language = XmlLanguage.GetLanguage(viewModel.CurrentCulture.Name);
            this.SetValue(LanguageProperty, language);

            InitializeLocalizedText(viewModel);

            InitializeComponent();
            this.DataContext = viewModel;
            this._viewModel = viewModel;
            // The AxesManager gets the chart, a callback for zoom completion, a callback for when
            // a Y axis view changes type, and this element's dispatcher.
            this._axesManager = new AxesManager(this._graphControl, new Action(this.OnZoomCompletion), new Action<IAxisViewBase>(this.YAxisTypeChangedCallBack), base.Dispatcher);
            // This binding is resolved against the DataContext set above, so the header shows the
            // view model's Label.
            this._graphHeader.SetBinding(TextBlock.TextProperty, new Binding("Label"));
            // Source is set to this view, so the path resolves on GraphView's own EnablePanning
            // and not on the view model in DataContext.
            BindingOperations.SetBinding(this._graphZoomBehaviour, ChartZoomPanBehavior.EnablePanningProperty, new Binding
            {
                Path = new PropertyPath("EnablePanning", new object[0]),
                Source = this
            });
            BindingOperations.SetBinding(this._graphZoomBehaviour, ChartZoomPanBehavior.EnablePinchZoomingProperty, new Binding
            {
                Path = new PropertyPath("EnablePinchZooming", new object[0]),
                Source = this
            });
            // Only graph-level events are hooked here. Collection and per-waveform subscriptions
            // are added once the first GraphUpdated has built the plot.
            viewModel.GraphUpdated += this.OnGraphUpdated;
            this._viewModel.PropertyChanged += this.OnGraphPropertyChanged;
        }

        /// <summary>
        /// Only the first GraphUpdated builds the plot, and later ones are ignored. The flag is set
        /// after the build, so if the build throws, the next event tries again.
        /// </summary>
        private void OnGraphUpdated(object s, EventArgs e)
        {
            if (!this._graphInitialized)
            {
                this.ProcessInitialGraphLayoutUpdate();
                this._graphInitialized = true;
            }
        }

        /// <summary>
        /// Each string is looked up once, at construction, for the culture the view model has at
        /// that moment.
        /// </summary>
        private void InitializeLocalizedText(IGraphViewModel viewModel)
        {
            this.SelectWaveformText = Localizer.GetLocalizedString(viewModel, ResourceKey.SelectWaveformTextKey);
            this.XText = Localizer.GetLocalizedString(viewModel, ResourceKey.XTextKey);
            this.YText = Localizer.GetLocalizedString(viewModel, ResourceKey.YTextKey);
            this.KeyPointXText = Localizer.GetLocalizedString(viewModel, ResourceKey.KeyPointXTextKey);
            this.KeyPointYText = Localizer.GetLocalizedString(viewModel, ResourceKey.KeyPointYTextKey);
            this.EditGraphText = Localizer.GetLocalizedString(viewModel, ResourceKey.EditGraphTextKey);
            this.KeyPointsText = Localizer.GetLocalizedString(viewModel, ResourceKey.KeyPointsTextKey);
            this.ZoomInText = Localizer.GetLocalizedString(viewModel, ResourceKey.ZoomInTextkey);
            this.ZoomOutText = Localizer.GetLocalizedString(viewModel, ResourceKey.ZoomOutTextKey);
            this.ResetZoomText = Localizer.GetLocalizedString(viewModel, ResourceKey.ResetZoomTextKey);
        }

        /// <summary>
        /// The primary axis must be set on the chart before the waveforms are built, because
        /// CreateVerticalLines reads PrimaryAxis.Name for every vertical line annotation.
        /// </summary>
        private void ProcessInitialGraphLayoutUpdate()
        {
            // The initial build passes true as the third argument here and in InitializeWaveforms,
            // while the later paths for added waveforms and axis changes pass false.
            this._primaryAxisView = this._axesManager.CreateAxisOrAddReference(this._viewModel.HorizontalAxis, true, true);
            this._graphControl.PrimaryAxis = (ChartAxisBase2D)this._primaryAxisView.Axis;
            this.InitializeWaveforms();
        }

        private void InitializeWaveforms()
        {
            // For each waveform this takes an axis reference, picks a colour, stores a fresh
            // WaveformUiInfo in Tag, plots the key points and then the data, and subscribes to its
            // changes.
            foreach (IWaveformViewModel waveform in this._viewModel.VisibleWaveforms)
            {
                IAxisViewBase axis = this._axesManager.CreateAxisOrAddReference(waveform.VerticalAxis, false, true);
                // _defaultLineColorIndex is shared by every waveform and passed by ref, so Palette
                // can update it from one call to the next. UninitializeGraph resets it to 0.
                SolidColorBrush lineColor = Palette.GetLineColor(waveform.LineColor, ref this._defaultLineColorIndex);
                WaveformUiInfo waveformUiInfo = new WaveformUiInfo
                {
                    YAxis = axis,
                    Color = lineColor
                };
                // Tag is the only link from a waveform view model back to its chart objects, and
                // every later handler reads it back from there.
                waveform.Tag = waveformUiInfo;
                this.UpdateWaveformKeyPointsPlot(waveform, waveformUiInfo);
                this.UpdateWaveformDataPlot(waveform, waveformUiInfo);
                waveform.PropertyChanged += this.OnWaveformPropertyChanged;
                // _renderedWaveforms is what a Reset removes, since a Reset notification carries
                // no OldItems.
                this._renderedWaveforms.Add(waveform);
            }
            bool isNotNull = this._viewModel.VisibleWaveforms != null;
            // The collection subscription is what lets waveforms added, removed or replaced after
            // initialization reach OnWaveformsCollectionChanged.
            if (isNotNull)
            {
                ((INotifyCollectionChanged)this._viewModel.VisibleWaveforms).CollectionChanged += this.OnWaveformsCollectionChanged;
            }
        }

        /// <summary>
        /// Graph-level events are unhooked first, so no GraphUpdated or HorizontalAxis change can
        /// rebuild parts of the chart while it is being torn down.
        /// </summary>
        public void Dispose()
        {
            this._viewModel.GraphUpdated -= this.OnGraphUpdated;
            this._viewModel.PropertyChanged -= this.OnGraphPropertyChanged;
            this.UninitializeGraph();
        }

        private void UninitializeGraph()
        {
            bool isNotNull = this._viewModel.VisibleWaveforms != null;
            if (isNotNull)
            {
                // IsDisposing is set before any axis reference is released in the loop below.
                this._axesManager.IsDisposing = true;
                ((INotifyCollectionChanged)this._viewModel.VisibleWaveforms).CollectionChanged -= this.OnWaveformsCollectionChanged;
                // This walks the current VisibleWaveforms, not _renderedWaveforms, unhooking each
                // one and taking its plots off the chart.
                foreach (IWaveformViewModel waveform in this._viewModel.VisibleWaveforms)
                {
                    waveform.PropertyChanged -= this.OnWaveformPropertyChanged;
                    // A waveform whose Tag isn't a WaveformUiInfo is still unhooked, but there is
                    // nothing of it on the chart to remove.
                    if (waveform.Tag is WaveformUiInfo waveformUiInfo)
                    {
                        this._axesManager.RemoveReference(waveformUiInfo.YAxis, false);
                        if (waveformUiInfo.KeyPointsSeries != null)
                        {
                            this.TryRemoveSeries(waveformUiInfo.KeyPointsSeries);
                        }
                        // Only an XyDataSeries is removed one by one here. Line annotation lists
                        // are left to the Annotations.Clear call further down.
                        if (waveformUiInfo.DataSeries is XyDataSeries xyDataSeries)
                        {
                            this.TryRemoveSeries(xyDataSeries);
                        }
                        // Clearing these fields drops the WaveformUiInfo's references to chart
                        // objects and to the axis view.
                        waveformUiInfo.DataSeries = null;
                        waveformUiInfo.KeyPointsSeries = null;
                        waveformUiInfo.YAxis = null;
                    }
                }
            }
            // After the per-waveform cleanup, the axes manager is disposed and the chart's
            // annotations and series are cleared wholesale. The colour and line type indexes go
            // back to 0, so a rebuilt graph hands out defaults from the start again.
            this._axesManager.Dispose();
            this._graphControl.Annotations.Clear();
            this._graphControl.Series.Clear();
            this._defaultLineColorIndex = 0;
            this._defaultLineTypeIndex = 0;
        }

        /// <summary>
        /// There are three cases. If there are key points and no series yet, a series is created.
        /// If there are key points and a series exists, the series is re-pointed at the new
        /// collection. If KeyPoints is null, any existing series is removed.
        /// </summary>
        private void UpdateWaveformKeyPointsPlot(IWaveformViewModel waveform, WaveformUiInfo waveformUiInfo)
        {
            if (waveform.KeyPoints != null)
            {
                if (waveformUiInfo.KeyPointsSeries == null)
                {
                    XyDataSeries xyDataSeries = this.CreateWaveformKeyPointPlot(waveform);
                    // The Y axis is set before styling and before the series joins the chart, so
                    // the series is never shown against the default axis.
                    xyDataSeries.YAxis = waveformUiInfo.YAxis.Axis;
                    waveformUiInfo.KeyPointsSeries = xyDataSeries;
                    // These three calls also restyle the data plot held in DataSeries. On the
                    // first build DataSeries is still null, so only the key points series is
                    // touched. OnLineTypeChanged never styles key points at all.
                    this.OnEmphasisChanged(waveform, waveformUiInfo);
                    this.OnLineColorChanged(waveform, waveformUiInfo);
                    this.OnLineTypeChanged(waveform, waveformUiInfo);
                    this._graphControl.Series.Add(xyDataSeries);
                }
                else
                {
                    waveformUiInfo.KeyPointsSeries.ItemsSource = waveform.KeyPoints;
                }
            }
            else
            {
                if (waveformUiInfo.KeyPointsSeries != null)
                {
                    this.TryRemoveSeries(waveformUiInfo.KeyPointsSeries);
                    waveformUiInfo.KeyPointsSeries = null;
                }
            }
        }

        /// <summary>
        /// Key points are always drawn as a scatter series bound to each item's X and Y properties.
        /// ListenPropertyChange lets the chart react when those properties change on an item.
        /// </summary>
        private XyDataSeries CreateWaveformKeyPointPlot(IWaveformViewModel waveform)
        {
            XyDataSeries xyDataSeries = new FastScatterBitmapSeries
            {
                ListenPropertyChange = true,
                ShowTooltip = true,
                ShowEmptyPoints = true,
                XBindingPath = "X",
                YBindingPath = "Y",
                ItemsSource = waveform.KeyPoints
            };
            return xyDataSeries;
        }

        /// <summary>
        /// XY and YT waveforms share this path, with the same three cases as the key points:
        /// create, re-point ItemsSource, or remove when XyDataPoints is null.
        /// </summary>
        private void UpdateWaveform_XYOrYT(IWaveformViewModel waveform, WaveformUiInfo waveformUiInfo)
        {
            if (waveform.XyDataPoints != null)
            {
                if (waveformUiInfo.DataSeries == null)
                {
                    XyDataSeries xyDataSeries = this.CreateWaveformXySeries(waveform);
                    xyDataSeries.YAxis = waveformUiInfo.YAxis.Axis;
                    waveformUiInfo.DataSeries = xyDataSeries;
                    this.OnEmphasisChanged(waveform, waveformUiInfo);
                    this.OnLineColorChanged(waveform, waveformUiInfo);
                    this.OnLineTypeChanged(waveform, waveformUiInfo);
                    this._graphControl.Series.Add(xyDataSeries);
                }
                else
                {
                    // If DataSeries holds an annotation list rather than an XyDataSeries, nothing
                    // is rebound. The WaveformType handler clears DataSeries first so that a type
                    // change never reaches this branch.
                    if (waveformUiInfo.DataSeries is XyDataSeries xyDataSeries)
                    {
                        xyDataSeries.ItemsSource = waveform.XyDataPoints;
                    }
                }
            }
            else
            {
                if (waveformUiInfo.DataSeries != null)
                {
                    // A DataSeries that isn't an XyDataSeries is left in place here.
                    XyDataSeries xyDataSeries = waveformUiInfo.DataSeries as XyDataSeries;
                    if (xyDataSeries != null)
                    {
                        this.TryRemoveSeries(xyDataSeries);
                        waveformUiInfo.DataSeries = null;
                    }
                }
            }
        }

        /// <summary>
        /// A Transparent line type gets a scatter series, which draws only dots. Any other line
        /// type gets a line series whose dash pattern comes from Palette, using the shared
        /// _defaultLineTypeIndex.
        /// </summary>
        private XyDataSeries CreateWaveformXySeries(IWaveformViewModel waveform)
        {
            XyDataSeries xyDataSeries;
            if (waveform.LineType == LineTypeT.Transparent)
            {
                xyDataSeries = new FastScatterBitmapSeries();
            }
            else
            {
                xyDataSeries = new FastLineBitmapSeries
                {
                    StrokeDashArray = Palette.GetStrokeArrayForLineType(waveform.LineType, ref this._defaultLineTypeIndex)
                };
            }
            xyDataSeries.ListenPropertyChange = true;
            xyDataSeries.ShowTooltip = true;
            xyDataSeries.ShowEmptyPoints = true;
            xyDataSeries.XBindingPath = "X";
            xyDataSeries.YBindingPath = "Y";
            xyDataSeries.ItemsSource = waveform.XyDataPoints;
            return xyDataSeries;
        }

        /// <summary>
        /// Vertical lines are rebuilt rather than updated: the old annotations are removed and the
        /// list is emptied, then one new annotation is made for each element of X.
        /// </summary>
        private void UpdateVerticalWaveform(IWaveformViewModel waveform, WaveformUiInfo waveformUiInfo)
        {
            if (waveformUiInfo.DataSeries != null)
            {
                List<VerticalLineAnnotation> list = waveformUiInfo.DataSeries as List<VerticalLineAnnotation>;
                // If DataSeries holds anything other than a vertical annotation list, this returns
                // without drawing and leaves the existing object untouched.
                if (list == null)
                {
                    return;
                }
                foreach (VerticalLineAnnotation verticalLineSeries in list)
                {
                    this._graphControl.Annotations.Remove(verticalLineSeries);
                }
                list.Clear();
                waveformUiInfo.DataSeries = null;
            }
            // When X is null, the old lines are gone and DataSeries stays null, so no lines are
            // shown for this waveform.
            if (waveform.X != null)
            {
                IEnumerable<VerticalLineAnnotation> series = this.CreateVerticalLines(waveform);
                waveformUiInfo.DataSeries = series;
                foreach (VerticalLineAnnotation verticalLine in series)
                {
                    this._graphControl.Annotations.Add(verticalLine);
                }
                // The new annotations carry no styling yet, so emphasis, colour and dash pattern
                // are applied after they are on the chart.
                this.OnEmphasisChanged(waveform, waveformUiInfo);
                this.OnLineColorChanged(waveform, waveformUiInfo);
                this.OnLineTypeChanged(waveform, waveformUiInfo);
            }
        }

        /// <summary>
        /// Each element of X becomes one fixed line, placed in axis units at the element's
        /// CurrentValue on the chart's primary axis, found by name.
        /// </summary>
        private IEnumerable<VerticalLineAnnotation> CreateVerticalLines(IWaveformViewModel waveform)
        {
            List<VerticalLineAnnotation> verticalLineAnnotations = new List<VerticalLineAnnotation>();
            foreach (IWaveformElementViewModel xViewModel in waveform.X)
            {
                // Each iteration captures its own element and annotation, so every handler moves
                // only its own line.
                IWaveformElementViewModel xViewModelCopy = xViewModel;
                VerticalLineAnnotation verticalLine = new VerticalLineAnnotation
                {
                    CanDrag = false,
                    CanResize = false,
                    CoordinateUnit = CoordinateUnit.Axis,
                    X1 = xViewModelCopy.CurrentValue,
                    XAxisName = this._graphControl.PrimaryAxis.Name
                };
                verticalLineAnnotations.Add(verticalLine);
                // The handler moves the line whenever the element's CurrentValue changes. It is
                // never unsubscribed here.
                xViewModel.PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
                {
                    if (e.PropertyName == "CurrentValue")
                    {
                        verticalLine.X1 = xViewModelCopy.CurrentValue;
                    }
                };
            }
            return verticalLineAnnotations;
        }

        /// <summary>
        /// Works like UpdateVerticalWaveform, but with one line per element of Y, tied by name to
        /// the waveform's own vertical axis. For that reason an axis rename or type change needs a
        /// rebuild through this method.
        /// </summary>
        private void UpdateHorizontalWaveform(IWaveformViewModel waveform, WaveformUiInfo waveformUiInfo)
        {
            if (waveformUiInfo.DataSeries != null)
            {
                List<HorizontalLineAnnotation> list = waveformUiInfo.DataSeries as List<HorizontalLineAnnotation>;
                if (list == null)
                {
                    return;
                }
                foreach (HorizontalLineAnnotation horizontalLineSeries in list)
                {
                    this._graphControl.Annotations.Remove(horizontalLineSeries);
                }
                list.Clear();
                waveformUiInfo.DataSeries = null;
            }
            if (waveform.Y != null)
            {
                IEnumerable<HorizontalLineAnnotation> series = this.CreateHorizontalLines(waveform, waveformUiInfo);
                waveformUiInfo.DataSeries = series;
                foreach (HorizontalLineAnnotation horizontalLine in series)
                {
                    this._graphControl.Annotations.Add(horizontalLine);
                }
                this.OnEmphasisChanged(waveform, waveformUiInfo);
                this.OnLineColorChanged(waveform, waveformUiInfo);
                this.OnLineTypeChanged(waveform, waveformUiInfo);
            }
        }

        private IEnumerable<HorizontalLineAnnotation> CreateHorizontalLines(IWaveformViewModel waveform, WaveformUiInfo waveformUiInfo)
        {
            List<HorizontalLineAnnotation> horizontalLineAnnotations = new List<HorizontalLineAnnotation>();
            foreach (IWaveformElementViewModel yViewModel in waveform.Y)
            {
                IWaveformElementViewModel yViewModelCopy = yViewModel;
                HorizontalLineAnnotation horizontalLine = new HorizontalLineAnnotation
                {
                    CanDrag = false,
                    CanResize = false,
                    CoordinateUnit = CoordinateUnit.Axis,
                    YAxisName = waveformUiInfo.YAxis.Axis.Name,
                    Y1 = yViewModelCopy.CurrentValue
                };
                horizontalLineAnnotations.Add(horizontalLine);
                yViewModel.PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
                {
                    // The Contains check keeps lines that a rebuild has already taken off the
                    // chart from following the value, since their handlers stay attached to the
                    // element view models.
                    if (e.PropertyName == "CurrentValue" && this._graphControl.Annotations.Contains(horizontalLine))
                    {
                        horizontalLine.Y1 = yViewModelCopy.CurrentValue;
                    }
                };
            }
            return horizontalLineAnnotations;
        }

        /// <summary>
        /// Only HorizontalAxis and Height are handled here. Other graph properties are ignored by
        /// this view.
        /// </summary>
        private void OnGraphPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "HorizontalAxis":
                    this.OnHorizontalAxisChanged();
                    break;
                case "Height":
                    this.OnHeightChanged();
                    break;
            }
        }

        /// <summary>
        /// SMALL picks the small toolbar resource, an 8 point header and a 2 pixel top margin on
        /// the chart. Any other size picks the normal toolbar, 12 points and 4 pixels. FindResource
        /// throws if the key can't be found.
        /// </summary>
        private void OnHeightChanged()
        {
            if (this._viewModel.Height == SizeT.SMALL)
            {
                this.ToolBar.Content = this.FindResource("SmallToolBar");
                this._graphHeader.FontSize = 8.0;
                this._graphControl.Margin = new Thickness(0.0, 2.0, 0.0, 0.0);
            }
            else
            {
                this.ToolBar.Content = this.FindResource("NormalToolBar");
                this._graphHeader.FontSize = 12.0;
                this._graphControl.Margin = new Thickness(0.0, 4.0, 0.0, 0.0);
            }
        }

        private void OnHorizontalAxisChanged()
        {
            // Before the first build a change can be ignored, because
            // ProcessInitialGraphLayoutUpdate reads HorizontalAxis when it runs.
            if (this._graphInitialized)
            {
                IAxisViewBase primaryAxisView = this._primaryAxisView;
                // The old primary axis reference is released before the new one is taken, and the
                // chart is then pointed at the new axis object.
                this._axesManager.RemoveReference(primaryAxisView, true);
                this._primaryAxisView = this._axesManager.CreateAxisOrAddReference(this._viewModel.HorizontalAxis, true, false);
                this._graphControl.PrimaryAxis = (ChartAxisBase2D)this._primaryAxisView.Axis;
            }
        }

        /// <summary>
        /// AxesManager calls this with the axis view whose type changed. Only HORIZONTAL waveforms
        /// on that axis are rebuilt, because their annotations refer to the axis by name.
        /// </summary>
        private void YAxisTypeChangedCallBack(IAxisViewBase axisViewBase)
        {
            foreach (IWaveformViewModel waveform in this._viewModel.VisibleWaveforms)
            {
                if (waveform.WaveformType == WaveformType.HORIZONTAL)
                {
                    if (waveform.Tag is WaveformUiInfo waveformUiInfo && waveformUiInfo.YAxis == axisViewBase)
                    {
                        this.UpdateHorizontalWaveform(waveform, waveformUiInfo);
                    }
                }
            }
        }

        /// <summary>
        /// A Replace is handled as a removal of the old items followed by an addition of the new
        /// ones. A Reset removes every waveform plotted so far and adds those the collection now
        /// holds.
        /// </summary>
        private void OnWaveformsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The removal phase runs first, so for a Replace the old waveforms give up their axis
            // references before the new ones take theirs.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Reset)
            {
                // For a Reset a snapshot array is walked, because the loop removes from
                // _renderedWaveforms and changing a List while enumerating it throws. For example,
                // with three rendered waveforms a Reset removes all three, and the add phase then
                // plots whatever VisibleWaveforms now holds.
                foreach (object oldItem in e.Action == NotifyCollectionChangedAction.Reset ? (IEnumerable)this._renderedWaveforms.ToArray() : e.OldItems)
                {
                    // Items whose Tag holds no WaveformUiInfo were never plotted by this view, so
                    // they are skipped and keep their subscriptions as they are.
                    if (oldItem is IWaveformViewModel waveformViewModelToRemove)
                    {
                        if (waveformViewModelToRemove.Tag is WaveformUiInfo waveformUiInfo)
                        {
                            // The data plot and key points leave the chart and the axis reference
                            // is released. Clearing Tag makes any late property event for this
                            // waveform stop at the Tag check in OnWaveformPropertyChanged.
                            this.RemoveRenderedWaveformDataPlot(waveformViewModelToRemove, waveformUiInfo);
                            if (waveformUiInfo.KeyPointsSeries != null)
                            {
                                this.TryRemoveSeries(waveformUiInfo.KeyPointsSeries);
                            }
                            this._axesManager.RemoveReference(waveformUiInfo.YAxis, false);
                            waveformUiInfo.KeyPointsSeries = null;
                            waveformUiInfo.DataSeries = null;
                            waveformViewModelToRemove.Tag = null;
                            waveformViewModelToRemove.PropertyChanged -= this.OnWaveformPropertyChanged;
                            this._renderedWaveforms.Remove(waveformViewModelToRemove);
                        }
                    }
                }
            }
            // The add phase repeats the steps of InitializeWaveforms, except that the third
            // argument to CreateAxisOrAddReference is false.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset has no NewItems, so it re-adds every waveform now in VisibleWaveforms.
                foreach (object newItem in e.Action == NotifyCollectionChangedAction.Reset ? (IEnumerable)this._viewModel.VisibleWaveforms : e.NewItems)
                {
                    if (newItem is IWaveformViewModel waveformViewModelToAdd)
                    {
                        IAxisViewBase axisView = this._axesManager.CreateAxisOrAddReference(waveformViewModelToAdd.VerticalAxis, false, false);
                        SolidColorBrush lineColor = Palette.GetLineColor(waveformViewModelToAdd.LineColor, ref this._defaultLineColorIndex);
                        WaveformUiInfo addedWaveformUiInfo = new WaveformUiInfo
                        {
                            YAxis = axisView,
                            Color = lineColor
                        };
                        waveformViewModelToAdd.Tag = addedWaveformUiInfo;
                        this.UpdateWaveformKeyPointsPlot(waveformViewModelToAdd, addedWaveformUiInfo);
                        this.UpdateWaveformDataPlot(waveformViewModelToAdd, addedWaveformUiInfo);
                        waveformViewModelToAdd.PropertyChanged += this.OnWaveformPropertyChanged;
                        this._renderedWaveforms.Add(waveformViewModelToAdd);
                    }
                }
            }
        }

        /// <summary>
        /// The handler ignores senders that aren't waveform view models, null event args, and
        /// waveforms whose Tag no longer holds a WaveformUiInfo, such as ones already removed.
        /// </summary>
        private void OnWaveformPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is IWaveformViewModel waveformViewModel) || e == null)
            {
                return;
            }
            if (!(waveformViewModel.Tag is WaveformUiInfo waveformUiInfo))
            {
                return;
            }
            switch (e.PropertyName)
            {
                case "LineType":
                    this.OnLineTypeChanged(waveformViewModel, waveformUiInfo);
                    break;
                case "LineColor":
                    this.OnLineColorChanged(waveformViewModel, waveformUiInfo);
                    break;
                case "Emphasis":
                    this.OnEmphasisChanged(waveformViewModel, waveformUiInfo);
                    break;
                case "KeyPoints":
                    this.UpdateWaveformKeyPointsPlot(waveformViewModel, waveformUiInfo);
                    break;
                // DataSeries must be nulled between removal and rebuild, because
                // RemoveRenderedWaveformDataPlot leaves it set. For example, going from HORIZONTAL
                // to XY would otherwise find a non-null annotation list, skip creating a series,
                // and plot nothing.
                case "WaveformType":
                    this.RemoveRenderedWaveformDataPlot(waveformViewModel, waveformUiInfo);
                    waveformUiInfo.DataSeries = null;
                    this.UpdateWaveformDataPlot(waveformViewModel, waveformUiInfo);
                    break;
                case "VerticalAxis":
                    this.OnVerticalAxisChanged(waveformViewModel, waveformUiInfo);
                    break;
                // Data changes go through the type dispatch, so only the branch for the waveform's
                // current type reacts. For instance, an X change on an XY waveform only rebinds
                // its series.
                case "XyDataPoints":
                case "X":
                case "Y":
                    this.UpdateWaveformDataPlot(waveformViewModel, waveformUiInfo);
                    break;
            }
        }

        /// <summary>
        /// Picks the plotting path by waveform type. Any type not listed here gets no data plot.
        /// </summary>
        private void UpdateWaveformDataPlot(IWaveformViewModel waveform, WaveformUiInfo waveformUiInfo)
        {
            switch (waveform.WaveformType)
            {
                case WaveformType.XY:
                case WaveformType.YT:
                    this.UpdateWaveform_XYOrYT(waveform, waveformUiInfo);
                    break;
                case WaveformType.HORIZONTAL:
                    this.UpdateHorizontalWaveform(waveform, waveformUiInfo);
                    break;
                case WaveformType.VERTICAL:
                    this.UpdateVerticalWaveform(waveform, waveformUiInfo);
                    break;
            }
        }

        /// <summary>
        /// Takes the current plot off the chart but leaves DataSeries set. Callers clear it
        /// themselves. Annotation lists are found through the type DataSeries holds.
        /// </summary>
        private void RemoveRenderedWaveformDataPlot(IWaveformViewModel waveform, WaveformUiInfo waveformUiInfo)
        {
            if (waveformUiInfo.DataSeries is XyDataSeries xyDataSeries)
            {
                this.TryRemoveSeries(xyDataSeries);
            }
            else
            {
                // Each list is emptied after its annotations are removed, so DataSeries ends up
                // holding an empty list until the caller clears it.
                if (waveformUiInfo.DataSeries is List<HorizontalLineAnnotation>)
                {
                    List<HorizontalLineAnnotation> list = waveformUiInfo.DataSeries as List<HorizontalLineAnnotation>;
                    if (list != null)
                    {
                        foreach (HorizontalLineAnnotation horizontalLineSeries in list)
                        {
                            this._graphControl.Annotations.Remove(horizontalLineSeries);
                        }
                        list.Clear();
                    }
                }
                if (waveformUiInfo.DataSeries is List<VerticalLineAnnotation>)
                {
                    List<VerticalLineAnnotation> verticalList = waveformUiInfo.DataSeries as List<VerticalLineAnnotation>;
                    if (verticalList != null)
                    {
                        foreach (VerticalLineAnnotation verticalLineSeries in verticalList)
                        {
                            this._graphControl.Annotations.Remove(verticalLineSeries);
                        }
                        verticalList.Clear();
                    }
                }
            }
        }

        private void OnVerticalAxisChanged(IWaveformViewModel updatedWaveform, WaveformUiInfo waveformUiInfo)
        {
            // The old axis view is kept so its name can be compared below.
            IAxisViewBase currentAxis = waveformUiInfo.YAxis;
            // The new reference is taken before the old one is released, so when both resolve to
            // the same axis view it is never left without a reference in between.
            IAxisViewBase updatedAxis = this._axesManager.CreateAxisOrAddReference(updatedWaveform.VerticalAxis, false, false);
            this._axesManager.RemoveReference(waveformUiInfo.YAxis, false);
            waveformUiInfo.YAxis = updatedAxis;
            // Series hold the axis object itself, so retargeting them is enough and nothing needs
            // to be rebuilt.
            if (waveformUiInfo.KeyPointsSeries != null)
            {
                waveformUiInfo.KeyPointsSeries.YAxis = updatedAxis.Axis;
            }
            if (waveformUiInfo.DataSeries is XyDataSeries xyDataSeries)
            {
                xyDataSeries.YAxis = updatedAxis.Axis;
            }
            else
            {
                // Horizontal annotations refer to their axis by name, so they are rebuilt only
                // when the name differs and the chart has annotations. Vertical annotations use
                // the primary axis and are not affected.
                if (updatedWaveform.WaveformType == WaveformType.HORIZONTAL && currentAxis.Axis.Name != updatedAxis.Axis.Name && this._graphControl.Annotations != null && this._graphControl.Annotations.Count > 0)
                {
                    this.UpdateHorizontalWaveform(updatedWaveform, waveformUiInfo);
                }
            }
        }

        /// <summary>
        /// For XY and YT, switching to or from Transparent swaps the series class, copying its
        /// ItemsSource and YAxis. Emphasis and colour are then reapplied because the new series
        /// starts unstyled. Annotations keep their class and only get a new dash pattern.
        /// </summary>
        private void OnLineTypeChanged(IWaveformViewModel waveformViewModel, WaveformUiInfo waveformUiInfo)
        {
            switch (waveformViewModel.WaveformType)
            {
                case WaveformType.XY:
                case WaveformType.YT:
                    {
                        if (waveformUiInfo.DataSeries == null)
                        {
                            break;
                        }
                        // Moving to Transparent replaces a line series with a scatter series. If
                        // the series is already a scatter series, nothing changes.
                        if (waveformViewModel.LineType == LineTypeT.Transparent)
                        {
                            if (waveformUiInfo.DataSeries is FastLineBitmapSeries fastLineBitmapSeries)
                            {
                                FastScatterBitmapSeries fastDotBitmapSeries = new FastScatterBitmapSeries
                                {
                                    ListenPropertyChange = true,
                                    ShowTooltip = true,
                                    ShowEmptyPoints = true,
                                    XBindingPath = "X",
                                    YBindingPath = "Y",
                                    ItemsSource = fastLineBitmapSeries.ItemsSource,
                                    YAxis = fastLineBitmapSeries.YAxis
                                };
                                this.TryRemoveSeries(fastLineBitmapSeries);
                                this._graphControl.Series.Add(fastDotBitmapSeries);
                                waveformUiInfo.DataSeries = fastDotBitmapSeries;
                                this.OnEmphasisChanged(waveformViewModel, waveformUiInfo);
                                this.OnLineColorChanged(waveformViewModel, waveformUiInfo);
                            }
                        }
                        else
                        {
                            // Any other line type turns a scatter series into a line series and
                            // then sets its dash pattern. An existing line series only gets the
                            // new dash pattern.
                            FastLineBitmapSeries fastLineBitmapSeries;
                            if (waveformUiInfo.DataSeries is FastScatterBitmapSeries fastDotBitmapSeries)
                            {
                                fastLineBitmapSeries = new FastLineBitmapSeries
                                {
                                    ShowTooltip = true,
                                    ShowEmptyPoints = true,
                                    XBindingPath = "X",
                                    YBindingPath = "Y",
                                    ItemsSource = fastDotBitmapSeries.ItemsSource,
                                    YAxis = fastDotBitmapSeries.YAxis,
                                    ListenPropertyChange = true
                                };
                                this.TryRemoveSeries(fastDotBitmapSeries);
                                this._graphControl.Series.Add(fastLineBitmapSeries);
                                waveformUiInfo.DataSeries = fastLineBitmapSeries;
                                this.OnEmphasisChanged(waveformViewModel, waveformUiInfo);
                                this.OnLineColorChanged(waveformViewModel, waveformUiInfo);
                            }
                            else
                            {
                                fastLineBitmapSeries = waveformUiInfo.DataSeries as FastLineBitmapSeries;
                                if (fastLineBitmapSeries == null)
                                {
                                    break;
                                }
                            }
                            // For example, a change from one dashed style to another on an
                            // existing line series reaches only this assignment, and the series
                            // object stays the same.
                            fastLineBitmapSeries.StrokeDashArray = Palette.GetStrokeArrayForLineType(waveformViewModel.LineType, ref this._defaultLineTypeIndex);
                        }
                        break;
                    }
                case WaveformType.HORIZONTAL:
                    {
                        List<HorizontalLineAnnotation> list = waveformUiInfo.DataSeries as List<HorizontalLineAnnotation>;
                        if (list != null)
                        {
                            foreach (HorizontalLineAnnotation horizontalLine in list)
                            {
                                // Palette is asked once per line with the shared index passed by
                                // ref, so the index may be updated several times in a single
                                // change.
                                horizontalLine.StrokeDashArray = Palette.GetStrokeArrayForLineType(waveformViewModel.LineType, ref this._defaultLineTypeIndex);
                            }
                        }
                        break;
                    }
                case WaveformType.VERTICAL:
                    {
                        List<VerticalLineAnnotation> verticalList = waveformUiInfo.DataSeries as List<VerticalLineAnnotation>;
                        if (verticalList != null)
                        {
                            foreach (VerticalLineAnnotation verticalLine in verticalList)
                            {
                                verticalLine.StrokeDashArray = Palette.GetStrokeArrayForLineType(waveformViewModel.LineType, ref this._defaultLineTypeIndex);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Emphasis doubles the stroke from 2 to 4. The same thickness goes to the key points
        /// series and to whichever data plot the waveform type uses.
        /// </summary>
        private void OnEmphasisChanged(IWaveformViewModel waveformViewModel, WaveformUiInfo waveformUiInfo)
        {
            double thickness = (double)(waveformViewModel.Emphasis ? 4 : 2);
            // Both checks are needed: KeyPoints may already be null while a series is still held,
            // or the series may not have been created yet.
            if (waveformViewModel.KeyPoints != null && waveformUiInfo.KeyPointsSeries != null)
            {
                waveformUiInfo.KeyPointsSeries.StrokeThickness = thickness;
            }
            switch (waveformViewModel.WaveformType)
            {
                case WaveformType.XY:
                case WaveformType.YT:
                    {
                        XyDataSeries xyDataSeries = waveformUiInfo.DataSeries as XyDataSeries;
                        if (xyDataSeries != null)
                        {
                            xyDataSeries.StrokeThickness = thickness;
                        }
                        break;
                    }
                case WaveformType.HORIZONTAL:
                    {
                        List<HorizontalLineAnnotation> list = waveformUiInfo.DataSeries as List<HorizontalLineAnnotation>;
                        if (list != null)
                        {
                            foreach (HorizontalLineAnnotation horizontalLine in list)
                            {
                                horizontalLine.StrokeThickness = thickness;
                            }
                        }
                        break;
                    }
                case WaveformType.VERTICAL:
                    {
                        List<VerticalLineAnnotation> verticalList = waveformUiInfo.DataSeries as List<VerticalLineAnnotation>;
                        if (verticalList != null)
                        {
                            foreach (VerticalLineAnnotation verticalLine in verticalList)
                            {
                                verticalLine.StrokeThickness = thickness;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// The brush is recomputed and stored on WaveformUiInfo. Series take it as Interior, while
        /// line annotations take it as Stroke.
        /// </summary>
        private void OnLineColorChanged(IWaveformViewModel waveformViewModel, WaveformUiInfo waveformUiInfo)
        {
            SolidColorBrush solidColorBrush = Palette.GetLineColor(waveformViewModel.LineColor, ref this._defaultLineColorIndex);
            waveformUiInfo.Color = solidColorBrush;
            if (waveformViewModel.KeyPoints != null && waveformUiInfo.KeyPointsSeries != null)
            {
                waveformUiInfo.KeyPointsSeries.Interior = solidColorBrush;
            }
            switch (waveformViewModel.WaveformType)
            {
                case WaveformType.XY:
                case WaveformType.YT:
                    {
                        if (waveformUiInfo.DataSeries is XyDataSeries xyDataSeries)
                        {
                            xyDataSeries.Interior = solidColorBrush;
                        }
                        break;
                    }
                case WaveformType.HORIZONTAL:
                    {
                        if (waveformUiInfo.DataSeries is List<HorizontalLineAnnotation> list)
                        {
                            foreach (HorizontalLineAnnotation horizontalLine in list)
                            {
                                horizontalLine.Stroke = solidColorBrush;
                            }
                        }
                        break;
                    }
                case WaveformType.VERTICAL:
                    {
                        if (waveformUiInfo.DataSeries is List<VerticalLineAnnotation> verticalList)
                        {
                            foreach (VerticalLineAnnotation verticalLine in verticalList)
                            {
                                verticalLine.Stroke = solidColorBrush;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// A failure while removing a series is traced through the view model instead of being
        /// thrown, so teardown and updates can continue for the remaining waveforms.
        /// </summary>
        private void TryRemoveSeries(XyDataSeries series)
        {
            try
            {
                this._graphControl.Series.Remove(series);
            }
            catch (Exception ex)
            {
                this._viewModel.Trace(TraceEventTypes.Error, "Exception while removing '" + series.Label + "' series from Graph. Exception:" + ((ex != null) ? ex.ToString() : null), new object[0]);
            }
        }

        /// <summary>
        /// Zoom completion is forwarded to the view model with an empty callback.
        /// </summary>
        private void OnZoomCompletion()
        {
            this._viewModel.PerformZoom(delegate
            {
            });
        }

        /// <summary>
        /// The toolbar zoom buttons only delegate to AxesManager. Changes to the axis range that
        /// follow are reported back through OnZoomCompletion.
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
        /// These localized texts are set once by InitializeLocalizedText. They have private setters
        /// and raise no change notification.
        /// </summary>
        public string SelectWaveformText { get; private set; }

        public string XText { get; private set; }

        public string YText { get; private set; }

        public string KeyPointXText { get; private set; }

        public string KeyPointYText { get; private set; }

        public string EditGraphText { get; private set; }

        public string KeyPointsText { get; private set; }

        public string ZoomInText { get; private set; }

        public string ZoomOutText { get; private set; }

        public string ResetZoomText { get; private set; }

        private readonly IGraphViewModel _viewModel;

        private readonly AxesManager _axesManager;

        /// <summary>
        /// Holds the waveforms currently plotted. It is what a Reset removes, and each entry is
        /// added and removed together with its Tag.
        /// </summary>
        private readonly List<IWaveformViewModel> _renderedWaveforms = new List<IWaveformViewModel>();

        /// <summary>
        /// Stays null until the first GraphUpdated and is replaced whenever HorizontalAxis changes.
        /// </summary>
        private IAxisViewBase _primaryAxisView;

        /// <summary>
        /// Becomes true after the first successful build and is never reset, so later GraphUpdated
        /// events don't rebuild the graph.
        /// </summary>
        private bool _graphInitialized;

        /// <summary>
        /// These indexes are passed by ref to Palette for colours and dash patterns and are reset
        /// to 0 by UninitializeGraph.
        /// </summary>
        private int _defaultLineColorIndex;

        private int _defaultLineTypeIndex;
    }
}
