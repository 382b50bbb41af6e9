using ZenbeFen.FdiDtm.Common;
using ZenbeFen.DtmManager.Interfaces.Services;

namespace ZenbeFen.DtmManager.Interfaces.DataObjects.PackageCatalog
{
	/// <summary>
	/// Extension for Uri values used in the package catalog.
	/// </summary>
	internal static class UriUtil
	{
		/// <summary>
		///     Converts Uri to relative path by remove slash from the begin.
		/// </summary>
		/// <param name="uri">Uri to convert.</param>
		/// <returns>Relative path of uri.</returns>
		public static string ToUriPath(this System.Uri uri)
		{
			if(uri == null)
			{
				throw new System.ArgumentNullException("Uri can't be null.");
			}

			// Drops only the first character, so "/edd/dev.edd" becomes "edd/dev.edd"; an empty
			// string would throw.
			return uri.ToString().Substring(1, uri.ToString().Length - 1);
		}
	}
}
