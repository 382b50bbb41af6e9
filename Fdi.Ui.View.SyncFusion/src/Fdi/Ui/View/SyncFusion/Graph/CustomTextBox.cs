/*
 * A right-aligned TextBox for editing one coordinate of a waveform point through an
 * IWaveformEditSupport data context. A text change prepares a modification for the coordinate its
 * Text binding targets, but only when no edit is under way. Losing focus parses the text and
 * either completes the modification or fails it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui.View.SyncFusion.Graph
{
    internal class CustomTextBox: TextBox
    {
        public CustomTextBox()
        {
            // Takes on the default TextBox style, which the subclass would otherwise not get.
            this.SetResourceReference(StyleProperty, typeof(TextBox));
            TextAlignment = System.Windows.TextAlignment.Right;
        }
        /// <summary>
        /// Set in OnTextChanged and read in OnLostFocus to commit the same coordinate.
        /// </summary>
        private Coordinate? _coordinate;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            // Skips text set before load or during a server update. A modification starts only
            // from NotStarted or Failed, so typing further characters does not prepare it again.
            if (this.IsLoaded &&
                this.IsInitialized &&
                this.DataContext is IWaveformEditSupport waveformEdit &&
                !waveformEdit.IsUpdatingServerValue &&
                (waveformEdit.ModificationState == ModificationState.NotStarted
                || waveformEdit.ModificationState == ModificationState.Failed))
            {
                var path = BindingOperations.GetBinding(this, TextBox.TextProperty).Path.Path;
                // A binding path of XDisplayValue gives X, YDisplayValue gives Y, and any other
                // path gives None.
                _coordinate = path == nameof(IWaveformDataSeriesView.XDisplayValue)
                    ? Coordinate.X
                    : path == nameof(IWaveformDataSeriesView.YDisplayValue)
                    ? Coordinate.Y
                    : Coordinate.None;

                waveformEdit.PrepareModification(_coordinate.Value, ex => { });
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (this.DataContext is IWaveformEditSupport waveformEdit &&
                waveformEdit.ModificationState == ModificationState.OK)
            {
                // Commits only when the prepared modification is OK. Unparseable text marks it
                // Failed, which lets the next text change prepare a new one.
                var newValue = waveformEdit.ParseValue(Text);
                if (!newValue.HasValue)
                {
                    waveformEdit.FailModification();
                    return;
                }
                waveformEdit.CompleteModification(_coordinate!.Value, newValue.Value, ex => { });
            }
        }
    }
}
