/*
 * Turns a chart segment into the Value of its data item for a tooltip. The segment's first
 * corresponding point gives an index into its series' data source. A null segment or one with no
 * points gives null.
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
    /// <summary>
    /// ToolTip data convertor
    /// </summary>
    internal class BarChartToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var segment = value as ChartSegment;
            if(segment == null || segment.CorrespondingPoints == null || segment.CorrespondingPoints.Count() <= 0)
            {
                return null;
            }
            var index = segment.CorrespondingPoints[0].Index;
            // This direct cast expects the series' DataSource to be an
            // ObservableCollection<ChartSeriesDataItem>. Unlike the null checks above, it does not
            // fall back to null.
            return ((ObservableCollection<ChartSeriesDataItem>)segment.Series.DataSource)[index].Value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
