using Fdi.Ui.View.SyncFusion.Common;
using Syncfusion.UI.Xaml.Charts;
using System.ComponentModel;
using System.Windows.Media;

namespace Fdi.Ui.View.SyncFusion.Graph;

/// <summary>
/// Holds one waveform's axis, key-point series, line series and brush. Only Color raises
/// PropertyChanged, so bindings don't see later changes to the other properties.
/// </summary>
internal class WaveformUiInfo : INotifyPropertyChanged
{
    private SolidColorBrush _colorBrush;

    /// <summary>
    /// Y axis used by the waveform
    /// </summary>
    public IAxisViewBase YAxis { get; set; }

    /// <summary>
    /// Keypoint series used to show key points of the waveform
    /// </summary>
    public XyDataSeries KeyPointsSeries { get; set; }

    /// <summary>
    /// Waveform line series used to show waveform
    /// </summary>
    public object DataSeries { get; set; }

    /// <summary>
    /// Waveform color
    /// </summary>
    public SolidColorBrush Color
    {
        get => _colorBrush;
        set
        {
            // No equality check, so assigning the same brush again still raises the event.
            _colorBrush = value;
            OnPropertyChanged(nameof(Color)); // raise property changed event
        }
    }

    private void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion INotifyPropertyChanged
}
