using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// One point of a waveform: a data point of an XY or YT waveform, or a key point. X and Y are
    /// kept as the device holds them (unscaled) and shown scaled by their element.
    /// </summary>
    internal sealed class WaveformCoordinateViewModel : ViewModelBase, IWaveformCoordinateViewModel
    {
        private readonly WaveformViewModel _waveform;
        private readonly bool _isKeyPoint;
        private WaveformVectorElementT _xElement;
        private WaveformVectorElementT _yElement;
        private double _unscaledXValue;
        private double _unscaledYValue;

        internal WaveformCoordinateViewModel(WaveformVectorElementT xElement, WaveformVectorElementT yElement, WaveformViewModel waveform, bool isKeyPoint, IUidRendererState rendererState)
            : base(rendererState)
        {
            _xElement = xElement;
            _yElement = yElement;
            _waveform = waveform;
            _isKeyPoint = isKeyPoint;
        }

        internal WaveformViewModel Waveform => _waveform;

        public bool IsKeyPoint => _isKeyPoint;

        internal double UnscaledXValue => _unscaledXValue;

        internal double UnscaledYValue => _unscaledYValue;

        public double X => WaveformScaling.Scale(_xElement, _unscaledXValue);

        public double Y => WaveformScaling.Scale(_yElement, _unscaledYValue);

        internal bool IsXReadOnly => _waveform.IsReadOnly || _xElement == null || _xElement.Handling == HandlingT.ro;

        internal bool IsYReadOnly => _waveform.IsReadOnly || _yElement == null || _yElement.Handling == HandlingT.ro;

        /// <summary>
        /// Takes a new layout of the point's elements.
        /// </summary>
        internal void UpdateWaveformCoordinate(WaveformVectorElementT xElement, WaveformVectorElementT yElement)
        {
            _xElement = xElement;
            _yElement = yElement;
            OnPropertyChanged(nameof(X));
            OnPropertyChanged(nameof(Y));
        }

        internal void UpdateXValue(double unscaledValue)
        {
            _unscaledXValue = unscaledValue;
            OnPropertyChanged(nameof(X));
        }

        internal void UpdateYValue(double unscaledValue)
        {
            _unscaledYValue = unscaledValue;
            OnPropertyChanged(nameof(Y));
        }
    }
}
