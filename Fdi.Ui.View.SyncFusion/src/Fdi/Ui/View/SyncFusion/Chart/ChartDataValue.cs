using System;

namespace Fdi.Ui.View.SyncFusion.Chart {
    /// <summary>
    /// ChartDataValue is a class which stores the chart value using Date-time and double notations.
    /// </summary>
    internal sealed class ChartDataValue {
        private readonly DateTime _x;
        private readonly double? _y;

        /// <summary>
        /// Both values are fixed at construction; Y may be null to mark a missing value at time X.
        /// </summary>
        public ChartDataValue(DateTime x, double? y) {
            _x = x;
            _y = y;
        }

        public DateTime X {
            get { return _x; }
        }

        public double? Y {
            get { return _y; }
        }
    }
}
