/*
 * Provides a chart tooltip that shows only when its content has text to display, and picks a data
 * template for that content by its type. When the tooltip opens, it tests its content against a
 * fixed list of types and collapses itself when the label, help and change-state texts for that
 * type are all empty. The template selector is set as the default for every instance through
 * property metadata, so callers only need to set Content. The two classes test content types in
 * the same order, so a new kind of content needs a branch in each.
 */
using Fdi.Ui.View.SyncFusion.Chart;
using Fdi.Ui.ViewModel;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui.View.SyncFusion.Common;

/// <summary>
/// Display tool tip
/// 
/// Attach this tooltip explicitly to the content to show customized tooltip
/// 
/// It provides CanOpenToolTip method to decide whether a tooltip is shown   
///   If tooltip's visibility is collapsed, the distance the tooltip still takes affects the neighboring area even it's collapsed
/// </summary>
internal class CustomToolTip : ToolTip
{
    static CustomToolTip()
    {
        // Overriding the metadata makes this selector the default ContentTemplateSelector for
        // every CustomToolTip; the change callback does nothing.
        ContentControl.ContentTemplateSelectorProperty.OverrideMetadata(typeof(CustomToolTip), new FrameworkPropertyMetadata(
               new ToolTipContentTemplateSelector(),
               (o, args) => { }));
    }

    public CustomToolTip()
    {
        // Implicit styles are looked up by the element's own type, so the style keyed by ToolTip
        // must be referenced explicitly for this subclass to get it.
        SetResourceReference(StyleProperty, typeof(ToolTip));
        MinWidth = 100;
        MaxWidth = 700;
        MaxHeight = 800;
    }

    protected override void OnOpened(RoutedEventArgs e)
    {
        var isOpen = CanOpenToolTip();
        // A tooltip with nothing to show is collapsed instead of shown; base.OnOpened runs in both
        // cases.
        Visibility = isOpen ? Visibility.Visible : Visibility.Collapsed;
        base.OnOpened(e);
    }

    private bool CanOpenToolTip()
    {
        // A string counts only when it is non-empty, and it returns before any of the other casts
        // are tried.
        var content = Content as string;
        if (content != null)
        {
            return !string.IsNullOrEmpty(content);
        }

        // Any boxed double, including zero, is always shown.
        if (Content as double? != null)
        {
            return true;
        }

        var chartSeriesDataItem = Content as ChartSeriesDataItem;
        if (chartSeriesDataItem != null)
        {
            return !string.IsNullOrEmpty(chartSeriesDataItem.Label) || !string.IsNullOrEmpty(chartSeriesDataItem.Help) || !string.IsNullOrEmpty(chartSeriesDataItem.ChangeStateToolTipText);
        }

        var waveform = Content as IWaveformViewModel;
        if (waveform != null)
        {
            // A null ChangeStateInfo is treated the same as empty change-state text.
            var isChangeStateToolTipTextNullOrEmpty = waveform.ChangeStateInfo == null || string.IsNullOrEmpty(waveform.ChangeStateInfo.ChangeStateToolTipText);
            return !string.IsNullOrEmpty(waveform.Label) || !string.IsNullOrEmpty(waveform.Help) || !isChangeStateToolTipTextNullOrEmpty;
        }

        var series = Content as XyDataSeries;
        if (series != null)
        {
            // When the series Tag holds no parameter view model, only the series label and its
            // ToolTip string decide.
            var parameter = series.Tag as IChartParameterViewModel;
            var isChangeStateToolTipTextNullOrEmpty = parameter == null || string.IsNullOrEmpty(parameter.ChangeStateToolTipText);
            var toolTipText = series.ToolTip as string;
            var isToolTipNullOrEmpty = toolTipText == null || string.IsNullOrEmpty(toolTipText);
            return !string.IsNullOrEmpty(series.Label) || !isToolTipNullOrEmpty || !isChangeStateToolTipTextNullOrEmpty;
        }

        var label = Content as LabelHelpToolTipViewModel;
        if (label != null)
        {
            return !string.IsNullOrEmpty(label.Label) || !string.IsNullOrEmpty(label.Help);
        }

        var axis = Content as IAxisViewModel;
        // Content of any other type, including null, keeps the tooltip collapsed.
        return axis != null && (!string.IsNullOrEmpty(axis.Label) || !string.IsNullOrEmpty(axis.Help));
    }
}

internal class ToolTipContentTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Loaded once from Generic.xaml and shared by every selector instance.
    /// </summary>
    private static readonly ResourceDictionary _resourceDictionary;

    static ToolTipContentTemplateSelector()
    {
        _resourceDictionary = new ResourceDictionary
        {
            Source = new Uri("/Fdi.Ui.View.SyncFusion;component/Common/Generic.xaml", UriKind.RelativeOrAbsolute)
        };
    }

    /// <summary>
    /// An item that matches more than one type gets the template of the first branch it matches.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item is ChartSeriesDataItem)
        {
            return _resourceDictionary["ChartSeriesDataItemToolTipDataTemplate"] as DataTemplate;
        }
        if (item is IWaveformViewModel)
        {
            return _resourceDictionary["WaveformToolTipDataTemplate"] as DataTemplate;
        }
        if (item is XyDataSeries)
        {
            return _resourceDictionary["ChartSeriesToolTipDataTemplate"] as DataTemplate;
        }
        if (item is LabelHelpToolTipViewModel)
        {
            return _resourceDictionary["LabelHelpToolTipViewModelDataTemplate"] as DataTemplate;
        }
        if (item is IAxisViewModel)
        {
            return _resourceDictionary["AxisToolTipTemplate"] as DataTemplate;
        }
        // Any other item, such as a string or a double, gets the default template.
        return _resourceDictionary["DefaultToolTipDataTemplate"] as DataTemplate;
    }
}
