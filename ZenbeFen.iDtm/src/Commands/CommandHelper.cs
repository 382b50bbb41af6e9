using System.Collections.Generic;

using ZenbeFen.iDtm.CatalogManagement;
using ZenbeFen.iDtm.CLI;

namespace ZenbeFen.iDtm.Commands
{
	static class CommandHelper
	{
		/// <summary>
		/// The first "d" or "dtm-data" option wins; without one the default base path is used.
		/// </summary>
		public static DtmData FindDtmDataPath(List<Option> options)
		{
			string dtmDataPath = null;
			// Find DTM data folder path
			foreach (Option option in options)
			{
				if (option.Name == "d" || option.Name == "dtm-data")
				{
					dtmDataPath = option.Value;
					break;
				}
			}

			// If DTM data folder path is not provided, fallback to default one
			if (dtmDataPath == null)
			{
				dtmDataPath = CatalogConstants.GetDefaultBasePath();
			}

			// Load DTM data folder structure
			var dtmData = new DtmData(dtmDataPath);
			return dtmData;
		}

		/// <summary>
		/// True if any option is named "r" or "recursive"; the loop stops at the first match so a
		/// later option cannot reset it.
		/// </summary>
		public static bool FindOptionRecursive(List<Option> options)
		{
			bool recursive = false;
			// Find recursive option
			foreach (Option option in options)
			{
				recursive = option.Name == "r" || option.Name == "recursive";
				if (recursive)
				{
					break;
				}
			}

			return recursive;
		}

		/// <summary>
		/// Check if any the required options are supplied to to parser 
		/// </summary>
		/// <param name="allOptions">List of all parser options</param>
		/// <param name="requiredOptions">One or more strings that can be options like: "r","recursive","dtm-data","d"</param>
		/// <returns>True if at least one option is supplied</returns>
		public static bool IsAnyOptionSet(List<Option> allOptions, params string[] requiredOptions)
		{
			if(requiredOptions.Length == 0)
			{
				return false;
			}
			// Find any of the required options
			foreach (Option o in allOptions)
			{
				foreach (string requiredOption in requiredOptions)
				{
					bool option = o.Name == requiredOption;
					if (option)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
