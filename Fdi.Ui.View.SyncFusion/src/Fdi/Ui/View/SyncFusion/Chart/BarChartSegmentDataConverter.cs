/*
 * Picks the data item behind a bar chart axis label. It is used in a multi-binding whose two
 * values are the label and the chart. The label's position is used as an index into the first
 * series of the chart's first area. Any unexpected input returns null instead of throwing.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Syncfusion.Windows.Chart;

namespace Fdi.Ui.View.SyncFusion.Chart
{
    internal class BarChartSegmentDataConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values must be exactly the label followed by the chart; any other count gives null.
            if (values == null || values.Count() != 2)
                return null;
            var axisLabel = values[0] as ChartAxisLabel;
            if (axisLabel == null)
                return null;
            var chart = values[1] as Syncfusion.Windows.Chart.Chart;
            if (chart == null)
                return null;
            var items = chart.Areas[0].Series[0].DataSource as ObservableCollection<ChartSeriesDataItem>;
            if (items == null)
                return null;
            var labelPosition = axisLabel.Position;
            // The position is compared before truncation. For example, with three items, position
            // 2 returns items[2], and position 3 returns null.
            if (labelPosition >= items.Count)
                return null;
            return items[(int)labelPosition];
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
