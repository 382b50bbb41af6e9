using System.ComponentModel;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines the view model of one value of a horizontal or vertical waveform (one line).
    /// </summary>
    public interface IWaveformElementViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the current (scaled) value.
        /// </summary>
        double CurrentValue { get; }
    }
}
