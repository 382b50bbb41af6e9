using System;

namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// A waveform point (or value) that can be edited in the graph's data grid (035's
    /// CustomTextBox): the edit is prepared for one coordinate, the typed text is parsed, and the
    /// edit is completed with the value or failed.
    /// </summary>
    public interface IWaveformEditSupport
    {
        bool IsUpdatingServerValue { get; }

        ModificationState ModificationState { get; }

        void PrepareModification(Coordinate coordinate, Action<Exception> continuation);

        /// <summary>The value of the text, or null when it is not a number.</summary>
        double? ParseValue(string text);

        void CompleteModification(Coordinate coordinate, double newValue, Action<Exception> continuation);

        void FailModification();
    }
}
