using System.ComponentModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines the view model of one point of a waveform (a data point or a key point).
    /// </summary>
    public interface IWaveformCoordinateViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the (scaled) X value.
        /// </summary>
        double X { get; }

        /// <summary>
        /// Gets the (scaled) Y value.
        /// </summary>
        double Y { get; }
    }
}
