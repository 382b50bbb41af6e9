/*
 * Formats numbers as "0x" hex strings: ToHexX4 is lowercase with at least four digits, so 26 gives
 * "0x001a", and ToHex is uppercase with no padding, giving "0x1A".
 */
namespace ZenbeFen.DtmManager.Environment.CommonExtensions
{
	public static class IntExtensions
	{
		public static string ToHexX4( this long value ) => $"0x{value:x4}";

		public static string ToHexX4( this int value ) => $"0x{value:x4}";

		public static string ToHex( this int value ) => $"0x{value:X}";

		public static string ToHex( this long value ) => $"0x{value:X}";
	}
}
