using Newtonsoft.Json;
using System;
using System.IO;

namespace Fdi.Ui.Web.Backend.Configuration
{
 /// <summary>
 /// A class to load a JSON configuration file and convert it to web UIP host configuration object instance.
 /// </summary>
 public class WebUipHostConfigurationLoader : IWebUipHostConfigurationLoader
 {
  /// <summary>
  /// Loads the specified configuration file.
  /// </summary>
  /// <param name="configFilePath">The configuration file path.</param>
  /// <returns>A UIP web configuration instance.</returns>
  /// <exception cref="System.ArgumentNullException">configFilePath</exception>
  public UipWebConfiguration Load(string configFilePath)
  {
   // A null path throws before any file access. A missing file or malformed JSON surfaces as the
   // exceptions of File.ReadAllText and JsonConvert.
   if (configFilePath == null)
   {
    throw new ArgumentNullException(nameof(configFilePath));
   }

   // The whole file is read into memory and deserialized in one step. JSON that parses to null
   // yields null, not an exception.
   return JsonConvert.DeserializeObject<UipWebConfiguration>(File.ReadAllText(configFilePath));
  }
 }
}
