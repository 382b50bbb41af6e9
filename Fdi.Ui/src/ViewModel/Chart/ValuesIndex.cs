namespace Fdi.Ui.ViewModel.Chart
{
	/// <summary>
	/// Index of a waveform's data buffer: the values of the first index (X or the only values),
	/// the Y values, and the X and Y values of the key points. Iteration runs from FirstIndex to
	/// KeypointY.
	/// </summary>
	internal enum ValuesIndex
	{
		FirstIndex = 0,
		Y = 1,
		KeypointX = 2,
		KeypointY = 3,
	}
}
