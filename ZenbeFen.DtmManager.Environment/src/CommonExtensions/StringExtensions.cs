using System.Linq;

namespace ZenbeFen.DtmManager.Environment.CommonExtensions
{
	/// <summary>
	/// Common extensions for strings.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Returns string which first letter is in upper case.
		/// </summary>
		public static string FirstLetterToUpper( this string s )
		{
			if( string.IsNullOrEmpty( s ) )
				return s;

			// Upper-casing uses the current culture; null and empty strings come back unchanged.
			var firstLetter	= s.First().ToString().ToUpper();

			if( s.Length == 1 )
				return firstLetter;

			var otherLetters	= s.Substring( 1 );

			return firstLetter + otherLetters;
		}
	}
}
