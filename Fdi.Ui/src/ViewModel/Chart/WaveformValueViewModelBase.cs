using System;
using System.Globalization;
using Fdi.Ui.Presentation;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// A value of a waveform as the graph's data grid edits it: a point or key point, or one value
    /// of a horizontal or vertical waveform. The edit is prepared on the waveform (the graph holds
    /// back updates meanwhile); on completion the typed value takes its place, unscaled, and the
    /// waveform writes the array it belongs to.
    /// </summary>
    internal abstract class WaveformValueViewModelBase : ViewModelBase, IWaveformEditSupport
    {
        private readonly WaveformViewModel _waveform;

        protected WaveformValueViewModelBase(WaveformViewModel waveform, IUidRendererState rendererState)
            : base(rendererState)
        {
            _waveform = waveform;
        }

        protected WaveformViewModel Waveform => _waveform;

        /// <summary>
        /// Set while a new value is announced, so that the data grid starts no edit on it.
        /// </summary>
        public bool IsUpdatingServerValue { get; private set; }

        public ModificationState ModificationState => _waveform.ModificationState;

        public void PrepareModification(Coordinate coordinate, Action<Exception> continuation)
        {
            _waveform.PrepareModification(continuation);
        }

        /// <summary>
        /// Parses in the culture the values are shown in.
        /// </summary>
        public double? ParseValue(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CurrentCulture, out double value) ? value : (double?)null;
        }

        public void CompleteModification(Coordinate coordinate, double newValue, Action<Exception> continuation)
        {
            _waveform.CompleteModification(SetEditedValue(coordinate, newValue), continuation);
        }

        public void FailModification()
        {
            _waveform.FailModification();
        }

        /// <summary>
        /// Puts the typed (shown, scaled) value in place and returns the array it belongs to.
        /// </summary>
        protected abstract ValuesIndex SetEditedValue(Coordinate coordinate, double scaledValue);

        protected void OnValueChanged(params string[] propertyNames)
        {
            IsUpdatingServerValue = true;
            try
            {
                foreach (var propertyName in propertyNames)
                {
                    OnPropertyChanged(propertyName);
                }
            }
            finally
            {
                IsUpdatingServerValue = false;
            }
        }
    }
}
