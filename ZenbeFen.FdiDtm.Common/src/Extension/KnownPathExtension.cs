/*
 * Turns a DTM root path into a data path: the text after the platform-specific FDT/DTMs segment is
 * joined onto KnownPath.DtmDataPathCommonPart, or an empty string is returned when nothing follows
 * it.
 */
using System;
using System.IO;

namespace ZenbeFen.FdiDtm.Common.Extension
{
  public static class KnownPathExtension
  {
    public static string ToDtmDataPath(this string dtmRootPath)
    {
      string dtmDataPath = "";
      string patternPart = Path.Combine("FDT", "DTMs");
      int dtmDataPartStart = dtmRootPath.IndexOf(patternPart);

      // Index 0 also throws, so the pattern must be preceded by something.
      if (dtmDataPartStart <= 0)
      {
        throw new ArgumentException("Expected pattern '" + patternPart + "' not found in 'DtmRootPath' (" + dtmRootPath + ")");
      }

      // The +1 skips the separator, so "C:\X\FDT\DTMs\V\D" gives 5 + 8 + 1 = 14, leaving "V\D".
      int dtmSpecificPartStart = dtmDataPartStart + patternPart.Length + 1;

      if (dtmSpecificPartStart < dtmRootPath.Length)
      {
        string dtmSpecificPart = dtmRootPath.Substring(dtmSpecificPartStart, dtmRootPath.Length - dtmSpecificPartStart);

        dtmDataPath = Path.Combine(KnownPath.DtmDataPathCommonPart, dtmSpecificPart);
      }
      return dtmDataPath;
    }
  }
}
