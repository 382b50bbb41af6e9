/*
 * Reads the EddGuidVersion setting from a DTM data folder and parses it as an integer, returning
 * false with the exception message instead of throwing.
 */
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.iDtm.EddGuidParser
{
    public static class EddGuidVersionHelper
    {
        public static bool GetEddGuidVersion(string dtmDataPath, out int eddGuidVersion, out string error)
        {
            eddGuidVersion = -1;
            error = null;
            // On any failure, including a missing or non-numeric value, eddGuidVersion stays -1.
            try
            {
                ProductSettings pr = ProductSettings.FromFolder(dtmDataPath);
                eddGuidVersion = int.Parse(pr.EddGuidVersion);
                return true;
            }
            catch (System.Exception exc)
            {
                error = exc.Message;
                return false;
            }
        }
    }
}
