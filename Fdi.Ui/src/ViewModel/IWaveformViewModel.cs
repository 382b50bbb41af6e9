using System.Collections.Generic;
using System.Windows.Media;
using Fdi.Ui.DataModel;
using Fdi.Ui.ViewModel.Chart;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines the view model of one waveform of a graph.
    /// </summary>
    public interface IWaveformViewModel : IViewModelBase
    {
        string Name { get; }

        bool IsVisible { get; }

        bool Emphasis { get; }

        Color? LineColor { get; }

        string LineColorName { get; }

        LineTypeT? LineType { get; }

        IAxisViewModel VerticalAxis { get; }

        WaveformType WaveformType { get; }

        HandlingT Handling { get; }

        bool IsReadOnly { get; }

        IChangeStateInfo ChangeStateInfo { get; }

        IChangeStateInfo XChangeStateInfo { get; }

        IChangeStateInfo YChangeStateInfo { get; }

        IChangeStateInfo KeyPointXChangeStateInfo { get; }

        IChangeStateInfo KeyPointYChangeStateInfo { get; }

        /// <summary>
        /// Gets the X values of a vertical waveform.
        /// </summary>
        IEnumerable<IWaveformElementViewModel> X { get; }

        /// <summary>
        /// Gets the Y values of a horizontal waveform.
        /// </summary>
        IEnumerable<IWaveformElementViewModel> Y { get; }

        IEnumerable<IWaveformCoordinateViewModel> KeyPoints { get; }

        /// <summary>
        /// Gets the points of an XY or YT waveform.
        /// </summary>
        IEnumerable<IWaveformCoordinateViewModel> XyDataPoints { get; }
    }
}
