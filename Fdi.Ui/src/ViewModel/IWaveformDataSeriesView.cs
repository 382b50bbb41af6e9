namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// A row of a waveform's data grid: the x and y values of a point as shown. 035's
    /// CustomTextBox tells by the bound property which coordinate an edit is for.
    /// </summary>
    public interface IWaveformDataSeriesView
    {
        string XDisplayValue { get; }

        string YDisplayValue { get; }
    }
}
