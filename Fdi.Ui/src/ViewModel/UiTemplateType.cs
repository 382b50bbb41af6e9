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

		// The names the grid's cell template selector and the table's rows (034) give these types;
		// Null and Menu are none the parser gives.
		Null,
		Menu,
		Enumerated = Enumeration,
		TimeDuration = Duration,
		PixelCoordinate = DateTime,
		PixelDimensions = TimeValue,
		String = Visible,
		AsciiString = Ascii,
		RGBString = PackedAscii,
		BooleanString = Euc,
		Octet = Octets,
		Float = FloatingPoint,
		Integer = SignedInteger,
		UnsignedInteger = UnSignedInteger,
		Default = Double,
	}
}
