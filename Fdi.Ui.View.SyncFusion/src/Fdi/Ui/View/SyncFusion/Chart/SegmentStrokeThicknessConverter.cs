/*
 * Sets a segment's stroke thickness from the Emphasis flag of its data item. It finds the item the
 * same way the tooltip converter does.
 */
using Syncfusion.Windows.Chart;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Fdi.Ui.View.SyncFusion.Chart
{
    /// <summary>
    /// Converter for stroke thickness.
    /// </summary>
    internal class SegmentStrokeThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var segment = value as ChartSegment;
            if (segment == null || segment.CorrespondingPoints == null || segment.CorrespondingPoints.Count() <= 0)
            {
                // Segments with no points, or that aren't segments, get the normal thickness.
                return 1.0;
            }
            var index = segment.CorrespondingPoints[0].Index;
            // Emphasised items are drawn four times thicker, 4.0 against 1.0.
            return (segment.Series.DataSource as ObservableCollection<ChartSeriesDataItem>)[index].Emphasis ? 4.0 : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
