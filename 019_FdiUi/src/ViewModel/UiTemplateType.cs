namespace Fdi.Ui.ViewModel
{
	/// <summary>
	/// The presentation type of a UID parameter, resolved from its UITemplate.
	/// </summary>
	public enum UiTemplateType
	{
		Enumeration,
		BitEnumeration,
		Date,
		DateTime,
		Time,
		Duration,
		TimeValue,
		SignedInteger,
		UnSignedInteger,
		FloatingPoint,
		Double,
		Boolean,
		Ascii,
		BitString,
		Euc,
		PackedAscii,
		Password,
		Visible,
		Octets,
		HexDecimal,
	}
}
