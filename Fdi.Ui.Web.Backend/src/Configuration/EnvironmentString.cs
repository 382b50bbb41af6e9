namespace Fdi.Ui.Web.Backend.Configuration
{
 /// <summary>
 /// Defines the strings for definition of the environment settings.
 /// </summary>
 public class EnvironmentString
 {
  /// <summary>
  /// The environment string for development environment.
  /// </summary>
  public const string Development = "Development";
  /// <summary>
  /// The environment string for production environment.
  /// </summary>
  public const string Production = "Production";
  /// <summary>
  /// The environment string for unit test environment.
  /// </summary>
  public const string UnitTest = "UnitTest";
 }
}
