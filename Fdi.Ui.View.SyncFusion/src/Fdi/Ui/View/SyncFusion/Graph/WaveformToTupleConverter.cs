/*
 * Packs a waveform view model and its waveform type into a tuple, the shape that
 * WaveformGridSelector switches on.
 */
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.Chart;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Fdi.Ui.View.SyncFusion.Graph;

/// <summary>
/// Convert from object[] to Tuple
/// </summary>
internal class WaveformToTupleConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Count() != 2)
        {
            return null;
        }

        var waveform = values[0] as IWaveformViewModel;
        // The as-cast gives no value when the second binding value is null or not a WaveformType,
        // and the converter then returns null.
        var waveformType = values[1] as WaveformType?;

        if (waveform == null || !waveformType.HasValue)
        {
            return null;
        }

        return new Tuple<IWaveformViewModel, WaveformType>(waveform, waveformType.Value);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
