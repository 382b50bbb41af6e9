/*
 * Chooses the data-grid template for a waveform from the waveform type carried in a tuple, and
 * looks the template up through the container's resources.
 */
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.Chart;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui.View.SyncFusion.Graph;

internal class WaveformGridSelector : DataTemplateSelector
{
    #region Overrides of DataTemplateSelector

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Resources are found through the container, so a container that is not a FrameworkElement
        // gets no template.
        if (container is not FrameworkElement element)
        {
            return null;
        }

        var tuple = item as Tuple<IWaveformViewModel, WaveformType>;

        // A null or non-tuple item gives a null switch value, which falls to the default case.
        switch (tuple?.Item2)
        {
            case WaveformType.XY:
            case WaveformType.YT:
                return element.FindResource("XYOrYTWaveformDataGrid") as DataTemplate;
            case WaveformType.HorizontalFFT:
                return element.FindResource("HorizontalWaveformDataGrid") as DataTemplate;
            case WaveformType.VerticalFFT:
                return element.FindResource("VerticalWaveformDataGrid") as DataTemplate;
            default: return null;
        }
    }

    #endregion
}
