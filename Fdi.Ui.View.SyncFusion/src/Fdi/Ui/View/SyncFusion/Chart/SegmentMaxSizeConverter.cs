/*
 * Works out a segment's maximum size from its data item and an available height. The two bound
 * values are the segment and that height. The default is 40, and emphasised items get more room.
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
    /// Converter for max size
    /// </summary>
    internal class SegmentMaxSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returned unchanged whenever the inputs cannot be used.
            var size = 40d;

            if (value == null || value.Count() != 2)
            {
                return size;
            }

            var segment = value[0] as ChartSegment;
            if (segment == null || segment.CorrespondingPoints == null || segment.CorrespondingPoints.Count() <= 0)
            {
                return size;
            }

            var index = segment.CorrespondingPoints[0].Index;

            var series = segment.Series.DataSource as ObservableCollection<ChartSeriesDataItem>;
            var item = series[index];

            // Only a boxed double gets through; any other value becomes null and takes the
            // default.
            var actualHeight = value[1] as double?;
            if (actualHeight == null || double.IsInfinity(actualHeight.Value) || double.IsNaN(actualHeight.Value) || actualHeight == 0.0d)
            {
                return size;
            }

            // With a height of 60, an emphasised item gets 80 and any other item keeps 40.
            if (actualHeight >= size)
            {
                size = item.Emphasis ? size + 40 : size;
            }
            else
            {
                // Heights under 40 shrink the size. At a height of 30, emphasis gives 30,
                // otherwise 20. At 15, both cases give 15, because the 10-unit margin applies only
                // from 20 up.
                size = item.Emphasis ? actualHeight.Value : (actualHeight.Value < 20.0 ? actualHeight.Value : actualHeight.Value - 10.0);
            }

            return size;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
