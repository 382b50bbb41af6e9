using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// One value of a horizontal (Y) or vertical (X) waveform: the value as the device holds it
    /// (unscaled) and as it is shown (multiplied by the element's scaling factor). A row of the
    /// graph's data grid, where the value can be edited.
    /// </summary>
    internal sealed class WaveformElementViewModel : WaveformValueViewModelBase, IWaveformElementViewModel
    {
        private readonly ValuesIndex _valuesIndex;
        private WaveformVectorElementT _element;
        private double _currentUnscaledValue;

        internal WaveformElementViewModel(WaveformVectorElementT element, WaveformViewModel waveform, ValuesIndex valuesIndex, IUidRendererState rendererState)
            : base(waveform, rendererState)
        {
            _valuesIndex = valuesIndex;
            _element = element;
        }

        /// <summary>
        /// Gets whether the value cannot be edited (the waveform or the element is read-only).
        /// </summary>
        public bool IsReadOnly => Waveform.IsReadOnly || _element.Handling == HandlingT.ro;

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
            OnValueChanged(nameof(CurrentValue));
        }

        /// <summary>
        /// Takes a new value from the device.
        /// </summary>
        internal void UpdateValue(double unscaledValue)
        {
            _currentUnscaledValue = unscaledValue;
            OnValueChanged(nameof(CurrentValue));
        }

        protected override ValuesIndex SetEditedValue(Coordinate coordinate, double scaledValue)
        {
            UpdateValue(WaveformScaling.Unscale(_element, scaledValue));
            return _valuesIndex;
        }
    }
}
