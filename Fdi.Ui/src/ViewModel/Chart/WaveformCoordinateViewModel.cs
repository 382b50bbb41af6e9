using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// One point of a waveform: a data point of an XY or YT waveform, or a key point. X and Y are
    /// kept as the device holds them (unscaled) and shown scaled by their element. A row of the
    /// graph's data grid, where either coordinate can be edited.
    /// </summary>
    internal sealed class WaveformCoordinateViewModel : WaveformValueViewModelBase, IWaveformCoordinateViewModel, IWaveformDataSeriesView
    {
        private readonly bool _isKeyPoint;
        private WaveformVectorElementT _xElement;
        private WaveformVectorElementT _yElement;
        private double _unscaledXValue;
        private double _unscaledYValue;

        internal WaveformCoordinateViewModel(WaveformVectorElementT xElement, WaveformVectorElementT yElement, WaveformViewModel waveform, bool isKeyPoint, IUidRendererState rendererState)
            : base(waveform, rendererState)
        {
            _xElement = xElement;
            _yElement = yElement;
            _isKeyPoint = isKeyPoint;
        }

        internal double UnscaledXValue => _unscaledXValue;

        internal double UnscaledYValue => _unscaledYValue;

        public double X => WaveformScaling.Scale(_xElement, _unscaledXValue);

        public double Y => WaveformScaling.Scale(_yElement, _unscaledYValue);

        public string XDisplayValue => X.ToString(CurrentCulture);

        public string YDisplayValue => Y.ToString(CurrentCulture);

        public bool IsXReadOnly => Waveform.IsReadOnly || _xElement == null || _xElement.Handling == HandlingT.ro;

        public bool IsYReadOnly => Waveform.IsReadOnly || _yElement == null || _yElement.Handling == HandlingT.ro;

        /// <summary>
        /// Takes a new layout of the point's elements.
        /// </summary>
        internal void UpdateWaveformCoordinate(WaveformVectorElementT xElement, WaveformVectorElementT yElement)
        {
            _xElement = xElement;
            _yElement = yElement;
            OnValueChanged(nameof(X), nameof(Y), nameof(XDisplayValue), nameof(YDisplayValue));
        }

        internal void UpdateXValue(double unscaledValue)
        {
            _unscaledXValue = unscaledValue;
            OnValueChanged(nameof(X), nameof(XDisplayValue));
        }

        internal void UpdateYValue(double unscaledValue)
        {
            _unscaledYValue = unscaledValue;
            OnValueChanged(nameof(Y), nameof(YDisplayValue));
        }

        /// <summary>
        /// X goes to the X array (of the data points or of the key points), any other coordinate
        /// to the Y array.
        /// </summary>
        protected override ValuesIndex SetEditedValue(Coordinate coordinate, double scaledValue)
        {
            if (coordinate == Coordinate.X)
            {
                UpdateXValue(WaveformScaling.Unscale(_xElement, scaledValue));
                return _isKeyPoint ? ValuesIndex.KeypointX : ValuesIndex.FirstIndex;
            }

            UpdateYValue(WaveformScaling.Unscale(_yElement, scaledValue));
            return _isKeyPoint ? ValuesIndex.KeypointY : ValuesIndex.Y;
        }
    }
}
