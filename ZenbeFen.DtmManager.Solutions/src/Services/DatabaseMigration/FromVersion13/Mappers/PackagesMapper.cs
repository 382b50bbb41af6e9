/*
 * Maps version 13 database rows into PackageInfo objects. Callers pass packages, device types,
 * UIPs and documents through the setters, then call Map. Map groups the rows by package GUID and
 * hands each group to a new PackageMapper. It then collects the packages, their import dates and
 * the UIP restrictions merged from each PackageMapper. The getters return what the last Map call
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.DataObjects;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers {
  internal class PackagesMapper {
    private ICollection<DbPackage>                          _DbPackages;
    private ICollection<DbDeviceType>                       _DbDeviceTypes;
    private ICollection<PackageInfo>                        _Packages;
    private ICollection<DbUip>                              _DbUips;
    private IUipRepositoryLocator                           _UipRepositoryLocator;
    private IEnumerable<DbDocument>                         _DbDocuments;
    /// <summary>
    /// Maps each package to the Imported time of its database row; this stays null until Map runs.
    /// </summary>
    private Dictionary<PackageInfo, DateTime>               _ImportDates;
    /// <summary>
    /// This starts empty, so GetUipRestrictions returns an empty dictionary before Map instead of
    /// null.
    /// </summary>
    private Dictionary<string, DateTime>                    _UipRestrictions = new Dictionary<string, DateTime>();

    public PackagesMapper(IUipRepositoryLocator uipRepositoryLocator) {
      _UipRepositoryLocator = uipRepositoryLocator;
    }

    public void SetDbPackages(ICollection<DbPackage> dbPackages) {
      _DbPackages = dbPackages;
    }

    public void SetDbDeviceTypes(ICollection<DbDeviceType> dbDeviceTypes) {
      _DbDeviceTypes = dbDeviceTypes;
    }

    public IEnumerable<PackageInfo> GetPackages() {
      return _Packages;
    }

    public void SetUips(ICollection<DbUip> dbUips) {
      _DbUips = dbUips;
    }


    public void SetDocuments(IEnumerable<DbDocument> dbDocuments) {
      _DbDocuments = dbDocuments;
    }

    public Dictionary<PackageInfo, DateTime> GetImportDates() {
      return _ImportDates;
    }

    /// <summary>
    /// All four setters must be called first, because a null source makes GroupBy throw. Results
    /// are stored only after the loop ends, so an exception keeps the earlier results.
    /// </summary>
    public void Map() {
      var importDates = new Dictionary<PackageInfo, DateTime>();
      var uipRestrictions = new Dictionary<string, DateTime>();
      var packages = new List<PackageInfo>();

      // Device types drive the loop, so a package row with no device types yields no PackageInfo.
      var deviceTypesByPackage = _DbDeviceTypes.GroupBy(x => x.PackageGuid);
      var uipsByPackage = _DbUips.GroupBy(x => x.PackageGuid).ToDictionary(x => x.Key, x => x.AsEnumerable());
      var documentsByPackage = _DbDocuments.GroupBy(x => x.PackageGuid).ToDictionary(x => x.Key, x => x.AsEnumerable());
      foreach (var pair in deviceTypesByPackage) {

        // First throws if no package row has this GUID. If several rows share it, only the first
        // row's version filters the child rows below.
        var dbPackage = (from x in _DbPackages where x.PackageGuid.Equals(pair.Key) select x).First();
        var mapper = new PackageMapper(_UipRepositoryLocator);
        mapper.SetPackage(dbPackage);
        mapper.SetDeviceTypes(pair.Where(d => d.PackageVersion.Equals(dbPackage.PackageVersion)));
        var docs = Enumerable.Empty<DbDocument>();
        if(documentsByPackage.ContainsKey(pair.Key)) {
          docs = documentsByPackage[pair.Key];
        }
        mapper.SetDocuments(docs.Where(d => d.PackageVersion.Equals(dbPackage.PackageVersion)));
        var uips = Enumerable.Empty<DbUip>();
        if (uipsByPackage.ContainsKey(pair.Key)) {
          uips = uipsByPackage[pair.Key];
        }
        mapper.SetUips(uips.Where(u => u.PackageVersion.Equals(dbPackage.PackageVersion)));
        mapper.Map();
        var package = mapper.GetPackage();
        packages.Add(package);
        importDates.Add(package, dbPackage.Imported);
        foreach (var localUipRestrictionPair in mapper.GetUipRestrictions()) {
          // Add throws if an earlier package already added this UIP GUID, so restriction keys must
          // be unique across all packages.
          uipRestrictions.Add(localUipRestrictionPair.Key, localUipRestrictionPair.Value);
        }
      }
      _Packages = packages;
      _ImportDates = importDates;
      _UipRestrictions = uipRestrictions;
    }

    public Dictionary<string, DateTime> GetUipRestrictions() {
      return _UipRestrictions;
    }

  }
}
