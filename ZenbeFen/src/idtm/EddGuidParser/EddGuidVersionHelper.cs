/*
 * Reads the product settings in a folder and parses their EDD GUID version as an integer; any
 * exception, parse failures included, yields false, its message in error, and eddGuidVersion -1.
 */
using ZenbeFen.FdiDtm.Common;
using System;

namespace ZenbeFen.idtm.EddGuidParser
{
    public static class EddGuidVersionHelper
    {
        public static bool GetEddGuidVersion(string dtmDataPath, out int eddGuidVersion, out string error)
        {
            eddGuidVersion = -1;
            error = null;

            try
            {
                ProductSettings productSettings = ProductSettings.FromFolder(dtmDataPath);
                eddGuidVersion = int.Parse(productSettings.EddGuidVersion);
            }
            catch (Exception e)
            {
                error = e.Message;

                return false;
            }

            return true;
        }
    }
}
