namespace Fdi.Ui.View.SyncFusion.Graph;

/// <summary>
/// A row of a waveform's data grid: the x and y values of a point as shown. CustomTextBox tells by
/// the bound property which coordinate an edit is for.
/// </summary>
internal interface IWaveformDataSeriesView
{
    string XDisplayValue { get; }

    string YDisplayValue { get; }
}
