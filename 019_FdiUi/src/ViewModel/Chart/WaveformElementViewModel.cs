using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// One value of a horizontal (Y) or vertical (X) waveform: the value as the device holds it
    /// (unscaled) and as it is shown (multiplied by the element's scaling factor).
    /// </summary>
    internal sealed class WaveformElementViewModel : ViewModelBase, IWaveformElementViewModel
    {
        private readonly WaveformViewModel _waveform;
        private readonly ValuesIndex _valuesIndex;
        private WaveformVectorElementT _element;
        private double _currentUnscaledValue;

        internal WaveformElementViewModel(WaveformVectorElementT element, WaveformViewModel waveform, ValuesIndex valuesIndex, IUidRendererState rendererState)
            : base(rendererState)
        {
            _waveform = waveform;
            _valuesIndex = valuesIndex;
            _element = element;
        }

        internal ValuesIndex ValuesIndex => _valuesIndex;

        internal WaveformViewModel Waveform => _waveform;

        /// <summary>
        /// Gets whether the value can be edited (the waveform and the element are writable).
        /// </summary>
        internal bool IsReadOnly => _waveform.IsReadOnly || _element.Handling == HandlingT.ro;

        /// <summary>
        /// Gets the value as the device holds it.
        /// </summary>
        internal double CurrentUnscaledValue => _currentUnscaledValue;

        /// <summary>
        /// Gets the value as shown: the device value times the scaling factor.
        /// </summary>
        public double CurrentValue => WaveformScaling.Scale(_element, _currentUnscaledValue);

        /// <summary>
        /// Takes a new layout of the element (its scaling factor or handling may have changed).
        /// </summary>
        internal void Update(WaveformVectorElementT element)
        {
            _element = element;
            OnPropertyChanged(nameof(CurrentValue));
        }

        /// <summary>
        /// Takes a new value from the device.
        /// </summary>
        internal void UpdateValue(double unscaledValue)
        {
            _currentUnscaledValue = unscaledValue;
            OnPropertyChanged(nameof(CurrentValue));
        }
    }
}
