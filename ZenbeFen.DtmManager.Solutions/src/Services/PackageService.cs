/*
 * Reads device packages and stores their device types in the database. ReadPackageAsync gets an
 * EDD GUID version from the product settings near the database, parses the package with it, then
 * sets the package's signature and certificate status. StoreDeviceTypeAsync runs one device type
 * through conflict checks, deployment and row inserts inside a data-access transaction;
 * WriteBralaTia inserts rows for every device of a package with no conflict checks or deployment.
 * The fields _Arg and _StoreDeviceTypeResult hold the state of the StoreDeviceType call in
 * progress and are read by the conflict-handling helpers it calls.
 */
namespace ZenbeFen.DtmManager.Solutions.Services
{
  using ZenbeFen.DtmManager.Infrastructure;
  using ZenbeFen.DtmManager.Infrastructure.Validators;
  using ZenbeFen.FdiDtm.Common;
  using ZenbeFen.FdiDtm.Common.Extensions;
  using ZenbeFen.DtmManager.Environment.Interfaces;
  using ZenbeFen.DtmManager.Interfaces;
  using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;
  using ZenbeFen.DtmManager.Interfaces.DataObjects;
  using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
  using ZenbeFen.DtmManager.Solutions.MappingProviders;
  using ZenbeFen.DtmManager.Solutions.PackageManagement;
  using ZenbeFen.DtmManager.Interfaces.Repositories;
  using ZenbeFen.DtmManager.Interfaces.Services;
  using ZenbeFen.DtmManager.Interfaces.TransferObjects;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Threading.Tasks;
  using System.IO;
  using Tables = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
  using DeviceType = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.DeviceType;
  using Uip = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.Uip;
  using Assembly = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.Assembly;
  using Document = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.Document;
  using CommunicationInterface = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.CommunicationInterface;

  internal class PackageService : IPackageService
  {
    /// <summary>
    /// Name of the classification row used when a device type's own classification is not found in
    /// the database.
    /// </summary>
    private const string UniversalClassificationName = "UNIVERSAL";

    private readonly IDataAccessService _DataAccessService;
    private readonly IDeploymentService _DeploymentService;
    private readonly IPackageConflictsService _PackageConflictsService;
    private readonly IDatabaseLocator _DatabaseLocator;
    private readonly ILoggerFacade _LoggerFacade;
    private readonly IDeviceTypeService _DeviceTypeService;
    /// <summary>
    /// Result of the StoreDeviceType call in progress; replaced at the start of each call and
    /// filled in by TryHandleConflicts, TryFixConflicts and StoreDeviceTypeInternal.
    /// </summary>
    private StoreDeviceTypeResult _StoreDeviceTypeResult;
    /// <summary>
    /// Argument of the StoreDeviceType call in progress; its Conflicts hold the caller's decisions
    /// that TryFixConflicts looks up.
    /// </summary>
    private StoreDeviceTypeArg _Arg;

    public PackageService(
      IDataAccessService dataAccessService, 
      IPackageConflictsService packageConflictsService,
      IDeploymentService deploymentService,
      IDeviceTypeService deviceTypeService,
      IDatabaseLocator databaseLocator, 
      ILoggerFacade loggerFacade)
    {
      this._DataAccessService = dataAccessService;
      this._PackageConflictsService = packageConflictsService;
      this._DeploymentService = deploymentService;
      this._DeviceTypeService = deviceTypeService;
      this._DatabaseLocator = databaseLocator;
      this._LoggerFacade = loggerFacade;
    }

    public Task<PackageInfo> ReadPackageAsync(string packagePath)
    {
      // The product settings folder is the parent of the folder that holds the database file.
      FileInfo databaseFileInfo = new FileInfo(this._DatabaseLocator.GetLocation());

      // The EDD GUID version is read before the task starts, so a failure here throws from this
      // call itself instead of giving a faulted task.
      if (!PackageService.GetEddGuidVersion(databaseFileInfo.Directory.Parent.FullName, out var eddGuidVersion, out var eddGuidVersionError))
      {
        throw new InvalidOperationException("Error getting edd Guid version " + eddGuidVersionError);
      }

      return Task.Run(() => this.ReadPackage(packagePath, eddGuidVersion));
    }

    /// <summary>
    /// Returns false with the exception message in error instead of throwing; this covers missing
    /// settings and a version text that int.Parse rejects, and eddGuidVersion is then -1.
    /// </summary>
    private static bool GetEddGuidVersion(string dtmDataPath, out int eddGuidVersion, out string error)
    {
      eddGuidVersion = -1;
      error = null;

      try
      {
        var productSettings = ProductSettings.FromFolder(dtmDataPath);
        eddGuidVersion = int.Parse(((IDtmLicenseV4)productSettings).EddGuidVersion);
        return true;
      }
      catch (Exception exception)
      {
        error = exception.Message;
        return false;
      }
    }

    private PackageInfo ReadPackage(string packagePath, int eddGuidVersion)
    {
      PackageInfo packageInfo;
      try
      {
        var packageParser = new PackageParser(packagePath, eddGuidVersion, this._LoggerFacade);
        packageInfo = packageParser.ReadPackageContent();
      }
      catch (DtmException)
      {
        throw;
      }
      catch (Exception exception)
      {
        var exceptionMessage = $"Error decompressing '{packagePath}'";
        this._LoggerFacade.Error(exceptionMessage, exception);
        throw new DtmException(exceptionMessage, exception);
      }

      // A failed signature or certificate check does not stop reading; it only sets the Error
      // status, which InsertPackage later stores as an int.
      var isValid = this.IsSignatureValid(packagePath);
      packageInfo.SignatureStatus = isValid ? SignatureStatus.Verified : SignatureStatus.Error;

      var isCertificateValid = this.IsRegistrationCertificateValid(packageInfo);
      packageInfo.CertificateStatus = isCertificateValid ? CertificateStatus.Verified : CertificateStatus.Error;

      return packageInfo;
    }

    private bool IsRegistrationCertificateValid(PackageInfo packageInfo)
    {
      var registrationCertificateValidator = new RegistrationCertificateValidator(packageInfo);
      registrationCertificateValidator.Validate();
      // Only critical results count as failure; non-critical results still give Verified.
      return !registrationCertificateValidator.Result.IsCriticalExists;
    }

    private bool IsSignatureValid(string packagePath)
    {
      var signatureValidator = new SignatureValidator(packagePath, this._LoggerFacade);
      try
      {
        signatureValidator.Validate();
      }
      catch (System.Security.Cryptography.CryptographicException exception)
      {
        this._LoggerFacade.Warn(@"Exception when trying to validate package signature.", exception);
        return false;
      }

      return !signatureValidator.Result.IsCriticalExists;
    }

    public Task<StoreDeviceTypeResult> StoreDeviceTypeAsync(StoreDeviceTypeArg arg)
    {
      return Task.Run(() => this.StoreDeviceType(arg));
    }

    /// <summary>
    /// Inserts rows for every device of the package, one after another, with no transaction,
    /// conflict search or deployment; an exception stops the loop and leaves the rows of earlier
    /// devices in place.
    /// </summary>
    public Task WriteBralaTia(PackageInfo packageInfo)
    {
      return Task.Run(() => { this.StorePackageDevices(packageInfo); });
    }

    private void StorePackageDevices(PackageInfo packageInfo)
    {
      foreach (var deviceTypeSetDeviceType in packageInfo.Devices)
      {
        this.StorePackageDeviceInternal(packageInfo, deviceTypeSetDeviceType);
      }
    }

    /// <summary>
    /// Sets up the shared fields, then runs the whole store in one DoInTransaction call.
    /// </summary>
    private StoreDeviceTypeResult StoreDeviceType(StoreDeviceTypeArg arg)
    {
      this._Arg = arg;
      this._StoreDeviceTypeResult = new StoreDeviceTypeResult
      {
        Package = arg.Package,
        DeviceType = arg.DeviceType
      };
      
      try
      {
        this._DataAccessService.DoInTransaction(() =>
        {
          this.StoreDeviceTypeInternal();
        });
      }
      catch (DtmException exception)
      {
        this._DeploymentService.RemoveDeployment(new PackageInfo(arg.Package.PackagePath) { Devices = { arg.DeviceType } });
        this._StoreDeviceTypeResult.Conflicts.Add(new CriticalConflict(exception.Message));
      }
      
      return this._StoreDeviceTypeResult;
    }

    /// <summary>
    /// The steps run in order, and each one runs only if the conflicts found before it were all
    /// handled: package conflicts, deploy the device type, deployment conflicts, deploy the UIPs,
    /// deployment conflicts again, then the rows. If the last check fails the package deployment is
    /// removed; if no row is stored the DeviceTypeObject in the result stays unset.
    /// </summary>
    private bool StoreDeviceTypeInternal()
    {
      var deploymentSucceed = false;
      var conflicts = this._PackageConflictsService.FindConflicts(this._Arg.Package,this._Arg.FindConflictsOptions);
      if (this.TryHandleConflicts(conflicts))
      {
        this._DeploymentService.DeployDeviceType(this._Arg.Package, this._Arg.DeviceType);

        conflicts = this._PackageConflictsService.FindDeploymentConflicts(this._Arg.Package, this._Arg.DeviceType);

        if (this.TryHandleConflicts(conflicts))
        {
          this._DeploymentService.DeployUips(this._Arg.DeviceType.Uips);

          conflicts = this._PackageConflictsService.FindDeploymentConflicts(this._Arg.Package, this._Arg.DeviceType);

          if (!this.TryHandleConflicts(conflicts))
          {
            this._DeploymentService.RemoveDeployment(this._Arg.Package);
          }
          else
          {
            // Returns null when no communication interface maps to a known protocol; the package
            // row has already been added by then.
            var insertedDeviceTypeObject = this.StorePackageDeviceInternal(this._Arg.Package, this._Arg.DeviceType);
            if (insertedDeviceTypeObject != null)
            {
              // The stored device type is read back by GUID so the result holds the full object,
              // and its licensed device type link is adjusted after InsertDeviceType set
              // idLicenseDeviceType to 0.
              this._StoreDeviceTypeResult.DeviceTypeObject =
                this._DeviceTypeService.GetDeviceTypeByGuid(insertedDeviceTypeObject.DeviceTypeGuid);
              this._DeviceTypeService.AdjustLicensedDeviceTypeLink(this._StoreDeviceTypeResult.DeviceTypeObject);

              deploymentSucceed = true;
            }
          }
        }
      }

      return deploymentSucceed;
    }

    /// <summary>
    /// Every conflict found is added to the result first. Returns false if a fixable conflict has
    /// no decision from the caller, or if any critical conflict exists.
    /// </summary>
    private bool TryHandleConflicts(Conflicts conflicts)
    {
      this._StoreDeviceTypeResult.Conflicts.AddRange(conflicts);
      if (conflicts.IsFixableExists)
      {
        if (!TryFixConflicts(conflicts))
          return false;
      }
      if (conflicts.IsCriticalExists)
        return false;
      return true;
    }

    /// <summary>
    /// Each fixable conflict gets the decision of the first conflict of the same type in the
    /// caller's list. Unknown stops the loop and returns false; True fixes the conflict and removes
    /// it from the result; False leaves it in the result and goes on.
    /// </summary>
    private bool TryFixConflicts(Conflicts conflicts)
    {
      foreach (var fixableConflict in conflicts.Where(x => x is FixableConflict).Cast<FixableConflict>())
      {
        var resolveState = this.FindConflictResolveState(fixableConflict.FixableConflictType, this._Arg.Conflicts);
        fixableConflict.ResolveState = resolveState; 
          if (fixableConflict.ResolveState == TriState.Unknown)
        {
          return false;
        }

        if (fixableConflict.ResolveState == TriState.True)
        {
          this._PackageConflictsService.FixConflict(fixableConflict);
          this._StoreDeviceTypeResult.Conflicts.Remove(fixableConflict);
        }
      }
      return true;
    }

    private TriState FindConflictResolveState(FixableConflictType conflictType, Conflicts conflicts)
    {
      foreach (var conflict in conflicts)
      {
        if (conflict is FixableConflict fixableConflict && fixableConflict.FixableConflictType == conflictType)
        {
          return fixableConflict.ResolveState;
        }
      }

      return TriState.Unknown;
    }

    /// <summary>
    /// Insert order matters: the package and manufacturer ids are needed for the device type row,
    /// and its id is needed for revisions and interfaces; UIPs and documents are tied to the
    /// package id.
    /// </summary>
    private Tables.DeviceType.Columns StorePackageDeviceInternal(PackageInfo packageInfo, DeviceType deviceType)
    {
      var insertedPackageId = this.InsertPackage(packageInfo);

      // get Communication Protocol
      var protocol = FindProtocol(deviceType.CommunicationInterfaces);
      if (protocol == CommunicationProtocol.Unknown)
      {
        return null;
      }

      var insertedManufacturerId = this.InsertManufacturer(deviceType, packageInfo, protocol);

      var insertedDeviceTypeObject = this.InsertDeviceType(insertedPackageId, insertedManufacturerId, deviceType);
      this.InsertDeviceRevisions(insertedDeviceTypeObject.idDeviceType, deviceType.DeviceRevisionVersions);
      this.InsertCommunicationInterfaces(insertedDeviceTypeObject.idDeviceType, deviceType.CommunicationInterfaces);

      this.InsertUips(insertedPackageId, deviceType);
      this.InsertDocuments(insertedPackageId, deviceType);

      this.RemovePackageWithDecreasedMinorVersionIfExists(packageInfo);
      return insertedDeviceTypeObject;
    }

    /// <summary>
    /// Removes package which has minor version less than minor version of the new package.
    /// If exists
    /// </summary>
    /// <param name="packageInfo"></param>
    private void RemovePackageWithDecreasedMinorVersionIfExists(PackageInfo packageInfo)
    {
      // Version.Parse throws if the catalog version text is not a valid version.
      Version packageInfoCatalogVersion = Version.Parse(packageInfo.Catalog.Version);

      foreach (DeviceType deviceType in packageInfo.Devices)
      {
        DeviceTypeObject deviceTypeObject = this._DeviceTypeService.GetDeviceTypeByGuid(deviceType.Id);

        if (deviceTypeObject?.Package is null)
          continue;

        if (deviceTypeObject.Package.Version.Major != packageInfoCatalogVersion.Major)
          continue;
        
        if (packageInfoCatalogVersion > deviceTypeObject.Package.Version
            || packageInfo.Catalog.PackageId != deviceTypeObject.Package.PackageGuid)
        {
          this._DeviceTypeService.RemoveDeviceType(deviceTypeObject);
        }
      }
    }

    private long GetPackageTypeId(PackageType packageType)
    {
      // Always looks up the row named "Device"; First throws if that row does not exist.
      var packageTypeString = "Device";
      return this._DataAccessService.DataBaseFacade.PackageTypeRepository
        .Find(x => x.PackageTypeName == packageTypeString).First().idPackageType;
    }

    private long InsertPackage(PackageInfo packageInfo)
    {
      var packageGuid = packageInfo.Catalog.PackageId;
      var packageVersion = packageInfo.Catalog.Version;
      var packageFilename = packageInfo.PackageFileName;
      var idPackageType = this.GetPackageTypeId(packageInfo.PackageType);
      // The Version constructor throws on text it cannot parse, so a bad catalog version stops the
      // insert here.
      var packageMajorVersion = new Version(packageVersion).Major;

      return this._DataAccessService.DataBaseFacade.PackageRepository
        .Add(new Tables.Package.Columns
        {
          PackageGuid = packageGuid,
          PackageVersion = packageVersion,
          PackageMajorVersion = packageMajorVersion,
          PackageFileName = packageFilename,
          idPackageType = idPackageType,
          FdiTechVersion = packageInfo.Catalog.FdiVersionSupported,
          Imported = DateTime.UtcNow,
          SignatureStatus = (int)packageInfo.SignatureStatus,
          CertificateStatus = (int)packageInfo.CertificateStatus
        });
    }

    private long InsertManufacturer(DeviceType deviceType, PackageInfo packageInfo, CommunicationProtocol protocol)
    {
      // The manufacturer code comes from the device type's EDD GUID. A row is reused only when
      // both the code and the protocol match, so the same code under another protocol gets its own
      // row.
      var manufacturerCode = new EddGuid(deviceType.Id).Manufacturer;

      long insertedManufacturerId;
      var manufacturerInDataBase = this._DataAccessService.DataBaseFacade.DeviceManufacturerRepository
        .Find(dm => dm.ManufacturerCode == manufacturerCode && dm.idProtocol == (int)protocol, 1).FirstOrDefault();
      if (manufacturerInDataBase != null)
      {
        insertedManufacturerId = manufacturerInDataBase.idManufacturer;
      }
      else
      {
        insertedManufacturerId = this._DataAccessService.DataBaseFacade.DeviceManufacturerRepository
          .Add(new Tables.DeviceManufacturer.Columns
          {
            idProtocol = (int)protocol,
            ManufacturerCode = manufacturerCode,
            ManufacturerName = packageInfo.ManufacturerName,
            ManufacturerContact = packageInfo.ManufacturerContact,
            ManufacturerUrl = packageInfo.ManufacturerUrl
          });
      }

      return insertedManufacturerId;
    }

    private CommunicationProtocol FindProtocol(
      List<CommunicationInterface> communicationInterfacesList)
    {
      // The first interface whose profile maps to a specific protocol wins. An empty list, or
      // profiles that do not parse, give Unknown.
      var result = CommunicationProtocol.Unknown;
      // Example: profiles "Foo" (does not parse) then one that maps to a known protocol give that
      // protocol; a profile that parses but maps to Unknown does not end the loop.
      foreach (var communicationInterface in communicationInterfacesList)
      {
        if (Enum.TryParse(communicationInterface.Profile, out CommunicationProfile communicationProfile))
        {
          result = communicationProfile.ToCommunicationProtocol();
          if (result != CommunicationProtocol.Unknown)
            break;
        }
      }

      return result;
    }

    private Tables.DeviceType.Columns InsertDeviceType(long idPackage, long idManufacturer, DeviceType deviceType)
    {
      var idClassification = this.GetDeviceClassification(deviceType.Classification);

      // The mapped row gets its foreign keys here; idLicenseDeviceType starts at 0, and the id
      // returned by Add is written back so callers can link child rows to it.
      var deviceTypeColumns = DeviceTypeMapper.MapToEntity(deviceType);
      deviceTypeColumns.idPackage = idPackage;
      deviceTypeColumns.idManufacturer = idManufacturer;
      deviceTypeColumns.idDeviceClassification = idClassification;
      deviceTypeColumns.idLicenseDeviceType = 0;
      var insertedDeviceTypeId = this._DataAccessService.DataBaseFacade.DeviceTypeRepository
        .Add(deviceTypeColumns);
      deviceTypeColumns.idDeviceType = insertedDeviceTypeId;

      return deviceTypeColumns;
    }

    private long GetDeviceClassification(string classification)
    {
      // A classification missing from the database falls back to the UNIVERSAL row; First throws
      // if that row is also missing.
      var deviceClassification = this._DataAccessService.DataBaseFacade.DeviceClassificationRepository
        .Find(dc => dc.DeviceClassificationName == classification, 1).FirstOrDefault();

      if (deviceClassification != null)
      {
        return deviceClassification.idDeviceClassification;
      }

      deviceClassification = this._DataAccessService.DataBaseFacade.DeviceClassificationRepository
        .Find(dc => dc.DeviceClassificationName == UniversalClassificationName, 1).First();
      return deviceClassification.idDeviceClassification;
    }

    private void InsertDeviceRevisions(long idDeviceType, IEnumerable<Version> revisions)
    {
      foreach (var deviceRevision in revisions)
      {
        this.InsertDeviceRevision(idDeviceType, deviceRevision);
      }
    }

    private void InsertDeviceRevision(long idDeviceType, Version revision)
    {
      this._DataAccessService.DataBaseFacade.DeviceTypeRevisionRepository
        .Add(new Tables.DeviceTypeRevision.Columns
        {
          idDeviceType = idDeviceType,
          DeviceTypeRevision = revision.ToString()
        });
    }
    
    private void InsertUips(long idPackage, DeviceType deviceType)
    {
      foreach (var uip in deviceType.Uips)
      {
        // A UIP that fails to insert, for example because its assembly file cannot be used, has
        // its deployment removed if possible, and the loop goes on with the other UIPs.
        try
        {
          this.InsertUip(idPackage, uip);
        }
        catch (DtmException)
        {
          // uip corrupted
          this._DeploymentService.RemoveUipDeploymentIfPossible(uip.Id);
        }
      }
    }

    private ICollection<Tables.Uip.Columns> FindUipsByGuid(string guid)
    {
      return (ICollection<Tables.Uip.Columns>)this._DataAccessService.DataBaseFacade.UipRepository
        .Find(x => x.UipGuid == guid);
    }

    private void InsertDocuments(long idPackage, DeviceType deviceType)
    {
      foreach (var document in deviceType.Documents)
      {
        if (document != null) // ignore datacontainer.Document
        {
          this.InsertDocument(idPackage, deviceType.DeploymentPath, document);
        }      
      }
    }

    private void InsertCommunicationInterfaces(long idDeviceType, IEnumerable<CommunicationInterface> commInterfaces)
    {
      foreach (var commInterface in commInterfaces)
      {
        if (commInterface != null) // In former FDI there was weird side effects...
        {
          this.InsertCommunicationInterface(idDeviceType, commInterface);
        }
      }
    }

    /// <summary>
    /// Existing UIP rows are matched by GUID in upper case, the same form the new row is stored in.
    /// </summary>
    private void InsertUip(long idPackage, Uip newUip)
    {
      bool updated = false;
      var oldUips = this.FindUipsByGuid(newUip.Id.ToUpper(CultureInfo.InvariantCulture));
      Tables.Uip.Columns uipEntry = new Tables.Uip.Columns
      {
        UipGuid = newUip.Id.ToUpper(CultureInfo.InvariantCulture),
        UipSystemLabel = newUip.SystemLabel,
        UipStyle = newUip.Style,
        FdiTechVersion = newUip.FdiVersionSupported.ToString(),
        CpuArchitecture = newUip.CpuInformation,
        UipMajorVersion = newUip.Version.Major,
        UipVersion = newUip.Version.ToString(),
        idRuntime = this.GetRuntimeByName(newUip.Runtime).idRuntime,
        Information = newUip.Information
      };

      // When rows with this GUID exist, the new row shares the first one's assembly. If the new
      // version is higher, that assembly is upgraded in place and every old row gets the new
      // values while keeping its own ids, package and Restricted flag; otherwise the new row
      // copies the old descriptive values. Example: old 1.2.0, new 1.3.0 upgrades; new 1.2.0 or
      // 1.1.0 keeps the old values.
      if (oldUips != null && oldUips.Count > 0)
      {
        Tables.Uip.Columns oldMaxUip = oldUips.FirstOrDefault();
        uipEntry.idAssembly = oldMaxUip.idAssembly;
        if (newUip.Version > UipMapper.MapToDto(oldMaxUip).Version)
        {
          updated = true;
          this.UpgradeAssembly(oldMaxUip.idAssembly, newUip.Assembly, newUip.Runtime);
          foreach (var oldUip in oldUips)
          {
            uipEntry.Id = oldUip.Id;
            uipEntry.idUip = oldUip.idUip;
            uipEntry.idPackage = oldUip.idPackage;
            uipEntry.Restricted = oldUip.Restricted;
            this._DataAccessService.DataBaseFacade.UipRepository
              .Update(uipEntry);
          }
        }
        else
        {
          uipEntry.UipSystemLabel = oldMaxUip.UipSystemLabel;
          uipEntry.UipStyle = oldMaxUip.UipStyle;
          uipEntry.FdiTechVersion = oldMaxUip.FdiTechVersion;
          uipEntry.CpuArchitecture = oldMaxUip.CpuArchitecture;
          uipEntry.UipMajorVersion = oldMaxUip.UipMajorVersion;
          uipEntry.UipVersion = oldMaxUip.UipVersion;
          uipEntry.idRuntime = oldMaxUip.idRuntime;
          uipEntry.Information = oldMaxUip.Information;
        }
      }

      // An assembly row is inserted only when none could be reused: there were no earlier rows, or
      // their idAssembly was 0.
      if (!updated && uipEntry.idAssembly == 0)
      {
        uipEntry.idAssembly = this.InsertAssembly(newUip.Assembly, newUip.Runtime);
      }
      // The ids are reset because the update loop may have copied an old row's ids; with them
      // cleared, Add creates a new row for this package, which takes its Restricted flag from the
      // last old row updated.
      uipEntry.Id = 0;
      uipEntry.idUip = 0;
      uipEntry.idPackage = idPackage;
      this._DataAccessService.DataBaseFacade.UipRepository
        .Add(uipEntry);
    }

    private void UpgradeAssembly(long idAssembly, Assembly assembly, string runtime)
    {
      // Throws a DtmException when the file cannot be used; InsertUips catches it.
      var assemblyInfo = AssemblyInfoRetriever.GetInfo(assembly.AbsolutePath, runtime);
      if (!assemblyInfo.CouldBeUsed)
      {
        throw new DtmException($"File not found '{assembly.AbsolutePath}'");
      }
      // Rewrites the existing assembly row, matched by Id, so every UIP row that points to it sees
      // the new assembly.
      this._DataAccessService.DataBaseFacade.AssemblyRepository
        .Update(new Tables.Assembly.Columns
        {
          Id = idAssembly,
          AssemblyName = assemblyInfo.Name,
          AssemblyPublicKeyToken = assemblyInfo.TokenHexString,
          AssemblyVersion = assemblyInfo.Version,
          AssemblyMajorVersion = assemblyInfo.MajorVersion,
          AssemblyFilePath = assembly.RelativePath
        });
    }

    private long InsertAssembly(Assembly assembly, string runtime)
    {
      var assemblyInfo = AssemblyInfoRetriever.GetInfo(assembly.AbsolutePath, runtime);
      if (!assemblyInfo.CouldBeUsed)
      {
        throw new DtmException($"File not found '{assembly.AbsolutePath}'");
      }

      return this._DataAccessService.DataBaseFacade.AssemblyRepository
        .Add(new Tables.Assembly.Columns
        {
          AssemblyName = assemblyInfo.Name,
          AssemblyPublicKeyToken = assemblyInfo.TokenHexString,
          AssemblyVersion = assemblyInfo.Version,
          AssemblyMajorVersion = assemblyInfo.MajorVersion,
          AssemblyFilePath = assembly.RelativePath
        });
    }

    private Tables.Runtime.Columns GetRuntimeByName(string runtimeName)
    {
      return this._DataAccessService.DataBaseFacade.RuntimeRepository
        .Find(x => x.RuntimeName == runtimeName, 1).FirstOrDefault();
    }
    /// <summary>
    /// A document type missing from the database throws a DtmException, which InsertDocuments does
    /// not catch, so storing the device type stops.
    /// </summary>
    private void InsertDocument(long idPackage, string devicePath, Document document)
    {
      var documentTypeColumns = this._DataAccessService.DataBaseFacade.DocumentTypeRepository
        .Find(dt => dt.DocumentTypeName == document.DocumentType, 1).FirstOrDefault();
      long idDocumentType;
      if (documentTypeColumns != null)
      {
        idDocumentType = documentTypeColumns.idDocumentType;
      }
      else
      {
        throw new DtmException($"Unknown DocumentType '{document.DocumentType}'");
      }

      // The stored file path is the device's deployment path joined with the document's file name.
      var filePath = Path.Combine(devicePath, document.FileName);
      var documentSource = document.DocumentSource;
      var documentColumns = new Tables.Document.Columns
      {
        idPackage = idPackage,
        idDocumentType = idDocumentType,
        DocumentGuid = document.Id,
        DocumentFilePath = filePath,
        DocumentSource = (int)documentSource
      };

      this._DataAccessService.DataBaseFacade.DocumentRepository
        .Add(documentColumns);
    }

    private void InsertCommunicationInterface(long idDeviceType, CommunicationInterface communicationInterface)
    {
      // May return 0 when the profile is unknown and cannot be mapped to a protocol; the interface
      // row is then linked to profile id 0.
      var idCommunicationProfile =
        this.InsertCommunicationProfileIfNecessary(communicationInterface.Profile);

      // The major number comes from the text before the first dot; int.Parse throws if that part
      // is not a number.
      var majorVersion = int.Parse(communicationInterface.Version.Split('.').First());
      var majorVersionNumber = Convert.ToInt64(majorVersion);

      // Version.TryParse needs at least two parts, so "4" fails and becomes 4.0, while "4.1.2" is
      // kept as it is.
      if (!Version.TryParse(communicationInterface.Version, out Version version))
      {
        version = new Version(majorVersion, 0);
      }

      var communicationInterfaceEntry = this._DataAccessService.DataBaseFacade.CommunicationInterfaceRepository
        .Find(ci => ci.idCommunicationProfile == idCommunicationProfile
                    && ci.idDeviceType == idDeviceType
        , 1).FirstOrDefault();

      // One row per device type and profile. An existing row is rewritten only when its major
      // version differs: stored "3.0" with new "4.1" becomes "4.1", but stored "4.0" with new
      // "4.1" stays "4.0".
      if (communicationInterfaceEntry == null)
      {
        this._DataAccessService.DataBaseFacade.CommunicationInterfaceRepository.Add(new Tables.CommunicationInterface.Columns
        {
          idDeviceType = idDeviceType,
          idCommunicationProfile = idCommunicationProfile,
          Version = version.ToString()
        });
      }
      else
      {
        var storedVersion = new Version(communicationInterfaceEntry.Version);
        if (storedVersion.Major != majorVersionNumber)
        {
          // not matching major version
          communicationInterfaceEntry.idCommunicationProfile = idCommunicationProfile;
          communicationInterfaceEntry.Version = version.ToString();
          this._DataAccessService.DataBaseFacade.CommunicationInterfaceRepository.Update(communicationInterfaceEntry);
        }
      }
    }

    private Tables.CommunicationProfile.Columns GetCommunicationProfileByName(string commProfileName)
    {
      return this._DataAccessService.DataBaseFacade.CommunicationProfileRepository.Find(cp => cp.CommunicationProfileName == commProfileName, 1)
        .FirstOrDefault();
    }

    /// <summary>
    /// An existing profile is reused by name. Otherwise a profile is added only if the name parses
    /// to a CommunicationProfile that maps to a known protocol, linked to that protocol's row by
    /// name; in all other cases nothing is inserted and 0 is returned.
    /// </summary>
    private long InsertCommunicationProfileIfNecessary(string communicationProfileName)
    {
      var communicationProfileInDataBase = this.GetCommunicationProfileByName(communicationProfileName);
      long insertedCommunicationProfileId;
      if (communicationProfileInDataBase != null)
      {
        insertedCommunicationProfileId = communicationProfileInDataBase.idCommunicationProfile;
      }
      else
      {
        insertedCommunicationProfileId = 0;
        if (Enum.TryParse(communicationProfileName, out CommunicationProfile communicationProfile))
        {
          var communicationProtocol = communicationProfile.ToCommunicationProtocol();
          if (communicationProtocol != CommunicationProtocol.Unknown)
          {
            var protocol = _DataAccessService.DataBaseFacade.ProtocolRepository
              .FindProtocolByName(communicationProtocol.ToString());
            insertedCommunicationProfileId = this._DataAccessService.DataBaseFacade.CommunicationProfileRepository.Add(
              new Tables.CommunicationProfile.Columns
              {
                idProtocol = protocol.Id,
                CommunicationProfileName = communicationProfileName
              });
          }
        }
      }

      return insertedCommunicationProfileId;
    }
  }
}
