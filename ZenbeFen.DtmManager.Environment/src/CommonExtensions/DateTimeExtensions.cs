using System;

namespace ZenbeFen.DtmManager.Environment.CommonExtensions
{
	/// <summary>
	/// Common <see cref="DateTime"/> extensions.
	/// </summary>
	public static class DateTimeExtensions
	{
		/// <summary>
		/// Converts not standard <see cref="DateTime"/> to nullable value.
		/// </summary>
		/// <param name="dt">Converted <see cref="DateTime"/> value.</param>
		public static DateTime? ToNullableDateTime(this DateTime dt) =>
			dt > new DateTime(1242, 1, 1)
				? (DateTime?)dt
				: null;
	}
}
