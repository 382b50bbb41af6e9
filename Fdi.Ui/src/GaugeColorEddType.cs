namespace Fdi.Ui
{
	/// <summary>
	/// Represents the kind of color band sequence of a gauge
	/// </summary>
	public enum GaugeColorEddType
	{
		/// <summary>
		/// A gauge with one color band sequence
		/// </summary>
		OneGaugeColorbandSequence,

		/// <summary>
		/// A gauge with two color band sequences
		/// </summary>
		TwoGaugeColorBandSequence
	}
}
