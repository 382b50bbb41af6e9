namespace Fdi.Ui.Web.Backend.Configuration
{
 /// <summary>
 /// An interface to load a configuration file and convert
 /// it to web UIP host configuration object instance.
 /// </summary>
 public interface IWebUipHostConfigurationLoader
 {
  /// <summary>
  /// Loads the specified configuration file.
  /// </summary>
  /// <param name="configFilePath">The configuration file path.</param>
  /// <returns>A UIP web configuration instance.</returns>
  UipWebConfiguration Load(string configFilePath);
 }
}
