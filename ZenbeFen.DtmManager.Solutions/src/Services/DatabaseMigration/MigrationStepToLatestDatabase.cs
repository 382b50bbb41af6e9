/*
 * Provides the final migration step, whose source and target are both the current database
 * version. ReadDatabase loads packages, device types, UIPs, documents, options, licenses and the
 * wildcard license through DbV13Engine into DatabaseContentV13. UpgradeContent maps that content
 * into DatabaseContentLatest with the package, license and options mappers. Because its source
 * equals its target, MigrationService runs it once, when the stored version matches the current
 * version. As the highest-sorted step, it also supplies the directory setting that gates the
 * product package import.
 */
using System;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Constants;
using ZenbeFen.Infrastructure.LightInject;


namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
  internal class MigrationStepToLatestDatabase : BaseMigrationStep<DatabaseContentV13, DatabaseContentLatest>, IMigrationServiceStep
  {
    private readonly IDatabaseLocator _DatabaseLocator;
    private readonly IUipRepositoryLocator _UipRepositoryLocator;

    /// <summary>
    /// MigrationService only checks that this value is not empty before importing product packages.
    /// </summary>
    internal const string RelativePathToPackages = @"596C5E43-A37B-47D9-81ED-23E099D8BC5C";

    public string ImportPackageDirectory
    {
      get
      {
        return RelativePathToPackages;
      }
    }


    /// <summary>
    /// Because source and target are equal, running this step leaves MigrationService's reached
    /// version unchanged.
    /// </summary>
    public Version SourceDbVersion
    {
      get { return DatabaseConstants.CurrentDbVersion; }
    }

    public Version TargetDbVersion
    {
      get { return DatabaseConstants.CurrentDbVersion; }
    }


    public MigrationStepToLatestDatabase([Inject] IDatabaseLocator databaseLocator, [Inject] IUipRepositoryLocator uipRepositoryLocator)
    {
      _DatabaseLocator = databaseLocator;
      _UipRepositoryLocator = uipRepositoryLocator;
    }

    /// <summary>
    /// Both engine settings flags are passed as true. If the connection cannot be opened, an empty
    /// content object is returned. Otherwise the connection is closed in finally, even when a read
    /// throws.
    /// </summary>
    public IDatabaseContent ReadDatabase()
    {
      const bool isExisting = true;
      var databaseContent = new DatabaseContentV13();
      var dbEngine = new DbV13Engine(new DbEngineSettings(_DatabaseLocator, isExisting, isExisting));

      if (!dbEngine.OpenConnection())
      {
        return databaseContent;
      }

      try
      {
        databaseContent.Packages = dbEngine.GetPackages();
        databaseContent.DeviceTypes = dbEngine.GetDeviceTypes();
        databaseContent.Uips = dbEngine.GetUips();
        databaseContent.Documents = dbEngine.GetDocuments();
        databaseContent.Options = dbEngine.GetOptions();
        databaseContent.WildcardLicense = dbEngine.GetWilcardLicense();
        databaseContent.Licenses = dbEngine.GetLicenses();
      }
      finally
      {
        dbEngine.CloseConnection();
      }

      return databaseContent;
    }

    /// <summary>
    /// The package mapper receives packages, device types, UIPs and documents before Map runs. It
    /// then supplies packages, import dates and UIP restrictions. WildcardLicenseEddGuid is null
    /// when no wildcard license exists, which makes RestoreWildcardLicense skip.
    /// </summary>
    protected override void UpgradeContent()
    {
      var packageMapper = new PackagesMapper(_UipRepositoryLocator);
      packageMapper.SetDbPackages(ContentFrom.Packages);
      packageMapper.SetDbDeviceTypes(ContentFrom.DeviceTypes);
      packageMapper.SetUips(ContentFrom.Uips);
      packageMapper.SetDocuments(ContentFrom.Documents);
      packageMapper.Map();
      ContentTo.Packages = packageMapper.GetPackages();
      ContentTo.PackageImportDate = packageMapper.GetImportDates();

      var licenseMapper = new LicensesMapper();
      licenseMapper.SetLicenses(ContentFrom.Licenses);
      licenseMapper.Map();
      ContentTo.Licenses = licenseMapper.GetLicenses();
      ContentTo.LicenseImportDate = licenseMapper.GetImportDates();

      var optionsMapper = new OptionsMapper();
      optionsMapper.SetOptions(ContentFrom.Options);
      optionsMapper.Map();
      ContentTo.Options = optionsMapper.GetOptions();

      ContentTo.UipRestrictions = packageMapper.GetUipRestrictions();

      ContentTo.WildcardLicenseEddGuid = ContentFrom.WildcardLicense?.DeviceTypeGuid;

    }
  }
}
