using Fdi.Ui.DataModel;

namespace Fdi.Ui.ViewModel.Chart
{
    /// <summary>
    /// Converts between the value of a waveform element as the device holds it and as it is shown.
    /// </summary>
    internal static class WaveformScaling
    {
        internal static double Scale(WaveformVectorElementT element, double unscaledValue)
        {
            return element != null && element.ScalingFactorSpecified ? unscaledValue * element.ScalingFactor : unscaledValue;
        }

        internal static double Unscale(WaveformVectorElementT element, double scaledValue)
        {
            return element != null && element.ScalingFactorSpecified && element.ScalingFactor != 0 ? scaledValue / element.ScalingFactor : scaledValue;
        }
    }
}
