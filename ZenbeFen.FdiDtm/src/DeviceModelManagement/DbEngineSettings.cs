/*
 * Supplies fixed database engine settings: the database file named by a constant lies in a Core
 * folder under the DTM data directory, and is opened read-only with a password.
 */
using System.IO;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Common.Extensions;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
  sealed internal class DbEngineSettings : IDbEngineSettings
  {
    public DbEngineSettings([InjectAttribute] IDtmServiceEnvironment environment)
    {
      // Without an explicit data path, one is derived from the root path.
      var path = environment.DtmDataPath ?? environment.DtmRootPath.ToDtmDataPath();

      const string coreDbName = "6DDCA934-6119-443A-B5F9-FE5DBE0DFF08";
      DatabasePath = Path.Combine(path, "Core", coreDbName);

      ReadOnly = true;
      UsePassword = true;
    }

    public bool ReadOnly { get; }

    public bool UsePassword { get; }

    public string DatabasePath { get; }
  }
}
