namespace Fdi.Ui.Web.Backend.Configuration
{
 /// <summary>
 /// Settings that determine how the web backend of an HTML5 UIP serves its data and front end
 /// (loaded from JSON by <see cref="WebUipHostConfigurationLoader"/>).
 /// </summary>
 public class UipWebConfiguration
 {
  /// <summary>
  /// The loopback port to listen on; 0 lets the system choose a free one.
  /// </summary>
  public int Port { get; set; }
  /// <summary>
  /// The hosting environment, one of the <see cref="EnvironmentString"/> values.
  /// </summary>
  public string Environment { get; set; } = EnvironmentString.Production;
  /// <summary>
  /// Path of the UIP's HTML start page; its folder is the web root.
  /// </summary>
  public string UipHtmlPath { get; set; }
  /// <summary>
  /// True turns the Content-Security-Policy header off; null or false keeps it.
  /// </summary>
  public bool? DisableContentSecurityPolicy { get; set; }
 }
}
