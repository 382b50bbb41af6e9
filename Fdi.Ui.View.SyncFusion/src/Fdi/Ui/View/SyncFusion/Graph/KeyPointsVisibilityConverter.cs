using Fdi.Ui.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Fdi.Ui.View.SyncFusion.Graph;

/// <summary>
/// converter used to switch the visibility key point
/// </summary>
internal class KeyPointsVisibilityConverter : IMultiValueConverter
{
    /// <summary>
    /// convert
    /// </summary>
    /// <param name="values">values[0] should be Waveform,values[1] should be CoordinatesList</param>
    /// <param name="targetType">visibility</param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Null values or any count other than two collapse the key points rather than throwing.
        if (values == null || values.Count() != 2)
            return Visibility.Collapsed;

        var waveform = values[0] as IWaveformViewModel;
        var coordinates = values[1] as IEnumerable<IWaveformCoordinateViewModel>;

        // Visible only when both values have the expected types and the coordinate list has at
        // least one item.
        return waveform == null || coordinates == null || !coordinates.Any()
            ? Visibility.Collapsed
            : Visibility.Visible;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
