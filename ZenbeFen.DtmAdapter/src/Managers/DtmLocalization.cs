using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.FunctionManagement;
using Fdt.Interfaces;
using System.Globalization;

namespace ZenbeFen.DtmAdapter.Managers
{
  public static class DtmLocalization
  {
    /// <summary>
    /// Detects the language for the given language id as a culture string. Throws an exception if the language id is invalid and throwException is set.
    /// </summary>
    internal static string DetectDtmLanguage(this IDtmAdapterEnvironment env, int languageId, bool throwException = false)
    {
      try
      {
        // Throws CultureNotFoundException for an unknown id, which is handled in the catch below.
        var newCultureID = CultureInfo.GetCultureInfo(languageId).Name;

        if (FdiDtm.FunctionManagement.DtmLocalization.IsLanguageAvailable(env, newCultureID))
        {
          return newCultureID;
        }

        // Fallback to default language in all other cases
        env.Logger.LogWarning(typeof(DtmLocalization), $"Falling back to default language because the language which was set ({newCultureID}) is not supported or not allowed in the product settings.");
        return DefaultCulture.Name;
      }
      catch
      {
        if (throwException)
        {
          throw;
        }

        return DefaultCulture.Name;
      }
    }

    /// <summary>
    /// Fallback culture for unsupported or invalid language ids.
    /// </summary>
    internal static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo("en-US");
  }
}
