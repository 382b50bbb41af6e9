/*
 * Reads shared option values out of a command's parsed option list.
 */
namespace ZenbeFen.idtm.Commands;

using System.Collections.Generic;
using CatalogManagement;
using CLI;

internal static class CommandHelper
{
    /// <summary>
    /// The first option named "d" or "dtm-data" wins. If there is none, or it was given without a
    /// value, the default base path is used instead.
    /// </summary>
    public static DtmData FindDtmDataPath(List<Option> options)
    {
        string dtmDataPath = null;
        foreach (var option in options)
        {
            if (option.Name == "d" || option.Name == "dtm-data")
            {
                dtmDataPath = option.Value;
                break;
            }
        }

        if (dtmDataPath == null)
        {
            dtmDataPath = CatalogConstants.GetDefaultBasePath();
        }
                
        var dtmData = new DtmData(dtmDataPath);
        return dtmData;
    }

    /// <summary>
    /// Returns true as soon as any option is named "r" or "recursive"; its value is ignored.
    /// </summary>
    public static bool FindOptionRecursive(List<Option> options)
    {
        bool bRecursive = false;
        foreach (var option in options)
        {
            bRecursive = (option.Name == "r" || option.Name == "recursive");
            if (bRecursive) break;
        }

        return bRecursive;
    }        
}
