using Fdi.Ui.DataModel;
using System;
using System.Collections.ObjectModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a graph view model interface.
    /// </summary>
    public interface IGraphViewModel : IContentViewModelBase
    {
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
        /// Gets a value indicating whether this graph can be updated.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets the waveforms contained in this graph.
        /// </summary>
        /// <value>The waveforms.</value>
        ReadOnlyObservableCollection<IWaveformViewModel> Waveforms { get; }

        /// <summary>
        /// Gets the visible waveforms contained in this graph.
        /// </summary>
        /// <value>The visible waveforms.</value>
        ReadOnlyObservableCollection<IWaveformViewModel> VisibleWaveforms { get; }

        /// <summary>
        /// Gets the horizontal axis.
        /// </summary>
        /// <value>The horizontal axis.</value>
        IAxisViewModel HorizontalAxis { get; }

        /// <summary>
        /// Perform a zoom operation on the graph based on the specified <see cref="IAxisViewModel"/>.
        /// </summary>
        /// <param name="continuation">The continuation to execute on the UI thread when the zoom
        /// operation has been completed.  See
        /// <see cref="Fdi.Ui.Presentation.ContinuationCallback"/>.
        /// </param>
        void PerformZoom(System.Action continuation);
        /// <summary> Raises the graph updated event event. </summary>
        event EventHandler GraphUpdated;

        /// <summary> Raises the graph refreshed event event. </summary>
        event EventHandler GraphRefreshed;
    }
}
