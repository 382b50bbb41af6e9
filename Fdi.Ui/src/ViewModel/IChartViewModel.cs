using Fdi.Ui.DataModel;
using System;
using System.Collections.ObjectModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a chart view-model interface.
    /// </summary>
    public interface IChartViewModel : IContentViewModelBase
    {
        /// <summary>
        /// Gets the gauge color EDD type.
        /// </summary>
        /// <value>The gauge color EDD enum type.</value>
        /// <remarks>
        /// This is primarily used as support mechanism to translate between UIP/UIDL EDD value and
        /// emulated UIDL value so that it can be displayed within Layout Designer.
        /// </remarks>
        GaugeColorEddType EnumEddType { get; }

        /// <summary>
        /// Gets the chart type.
        /// </summary>
        /// <value>The chart type.</value>
        ChartTypeT Type { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        SizeT Width { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        SizeT Height { get; }

        /// <summary>
        /// Gets a value indicating whether this chart can be updated.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets the cycle time, in milliseconds, the BU shall use to collect data to display in the
        /// chart.
        /// </summary>
        uint CycleTime { get; }

        /// <summary>
        /// Gets the number of data record the UIP shall collect before the chart is considered full and
        /// the UIP can begin unrolling the chart display.
        /// </summary>
        ulong Length { get; }

        /// <summary>
        /// Gets the sources of data that the UIP should give context to in the overall chart .
        /// </summary>
        ReadOnlyObservableCollection<IChartSourceViewModel> Sources { get; }

        /// <summary> Raises the chart updated event event. </summary>
        event EventHandler ChartUpdated;

        /// <summary> Raises the chart refreshed event event. </summary>
        event EventHandler ChartRefreshed;

        /// <summary>
        /// Option is to allow setting axes as well.  For now, just the Zoom action.
        /// If the user has a chart with no range on the Y axis, for example, then Zoom can't be used to
        /// figure out what the new Y axis range should be.  Therefore, the user is presented with a
        /// modal dialog to enter in their own Y axis range.
        /// </summary>
        /// <param name="continuation"> The continuation to execute on the UI thread when the zoom
        /// operation has been completed.  See <see
        /// cref="Fdi.Ui.Presentation.ContinuationCallback"/>.  The attached exception will be null if
        /// the zoom operation was successful or non-null if the close operation was unsuccessful.</param>
        void PerformZoom(Action<Exception> continuation);
    }
}
