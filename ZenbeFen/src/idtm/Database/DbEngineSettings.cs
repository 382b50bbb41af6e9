/*
 * Holds immutable database settings: the given path, with ReadOnly always false and UsePassword
 * always true, as passed to DbEngine.NewConnection.
 */
namespace ZenbeFen.idtm.Database {
  public sealed class DbEngineSettings {
    #region CONSTRUCTORS

    public DbEngineSettings(string databasePath) {
      DatabasePath = databasePath;
      ReadOnly = false;
      UsePassword = true;
    }
    #endregion

    #region PROPERTIES

    public bool ReadOnly { get; }
    public bool UsePassword { get; }
    public string DatabasePath { get; }

    #endregion
  }
}
