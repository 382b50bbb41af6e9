/*
 * Formats a Guid in hyphenated 8-4-4-4-12 form in uppercase.
 */
using System;

namespace ZenbeFen.DtmAdapter.Core.Extensions
{
	internal static class GuidExtension
	{
		public static String ToFdt12Guid(this Guid guid)
		{
			return guid.ToString("D").ToUpperInvariant();
		}
	}
}
