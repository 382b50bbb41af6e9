/*
 * Converts version 13 UIP rows into Uip objects. SetUips supplies the rows, and Map builds each
 * Uip and collects restriction times. GetUips and GetRestrictions return what the last Map stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenbeFen.DtmManager.Interfaces;
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using ToolTypes = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers {
  internal class UipMapper {
    private IEnumerable<DbUip>                    _DbUips;
    private List<ToolTypes.Uip>                   _Uips;
    private readonly IUipRepositoryLocator        _UipRepositoryLocator;
    private Dictionary<string, DateTime>          _UipRestrictions = new Dictionary<string, DateTime>();

    public UipMapper(IUipRepositoryLocator uipRepositoryLocator) {
      _UipRepositoryLocator = uipRepositoryLocator;
    }

    /// <summary>
    /// The Version constructor throws on a malformed UipVersion or FdiTechVersion, which aborts the
    /// run before anything is stored.
    /// </summary>
    public void Map() {
      var restrictions = new Dictionary<string, DateTime>();
      var uips = new List<ToolTypes.Uip>();
      foreach (var dbUip in _DbUips) {
        // The absolute path joins the repository location with the stored relative path. If the
        // stored path is already rooted, Path.Combine returns it unchanged.
        var assembly = new Assembly {
          RelativePath = dbUip.AssemblyFilePath,
          AbsolutePath = Path.Combine(((ILocator)_UipRepositoryLocator).GetLocation(), dbUip.AssemblyFilePath)
        };
        var uip = new ToolTypes.Uip {
          Version = new Version(dbUip.UipVersion),
          Id = dbUip.UipGuid,
          Assembly = assembly,
          SystemLabel = dbUip.UipSystemLabel,
          Style = dbUip.UipStyle,
          FdiVersionSupported = new Version(dbUip.FdiTechVersion),
          CpuInformation = dbUip.CpuArchitecture,
          Runtime = dbUip.RuntimeName,
          Information = dbUip.Information,
        };
        uips.Add(uip);
        // Unrestricted rows are still mapped but stay out of the restriction map. A repeated
        // restricted UipGuid makes Add throw.
        if (dbUip.Restricted != null) {
          restrictions.Add(dbUip.UipGuid, dbUip.Restricted.Value);
        }
      }
      _Uips = uips;
      _UipRestrictions = restrictions;
    }

    public void SetUips(IEnumerable<DbUip> dbUips) {
      _DbUips = dbUips;
    }

    public List<Uip> GetUips() {
      return _Uips;
    }

    public Dictionary<string, DateTime> GetRestrictions() {
      return _UipRestrictions;
    }
  }
}
