/*
 * Upgrades database content from version 1.0 to 1.2 in two calls. ReadDatabase opens a DbV10Engine
 * and loads seven table groups into a DatabaseContentV10. Upgrade, inherited from
 * BaseMigrationStep, casts its argument with as into ContentFrom, creates an empty
 * DatabaseContentV12 as ContentTo and runs UpgradeContent. UpgradeContent calls one mapping method
 * per table group, and each copies fields one by one from the 1.0 query types into new 1.2 query
 * types. The mapping methods use the ContentFrom and ContentTo pair, so they depend on Upgrade
 * having set both first.
 */
using System;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion10.Queries;
using DbCommunicationInterface = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbCommunicationInterface;
using DbDeviceRevision = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbDeviceRevision;
using DbDeviceType = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbDeviceType;
using DbDocument = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbDocument;
using DbLicense = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbLicense;
using DbLicenseDeviceType = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbLicenseDeviceType;
using DbLicenseManufacturer = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbLicenseManufacturer;
using DbLicenses = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbLicenses;
using DbOption = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbOption;
using DbPackage = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbPackage;
using DbUip = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbUip;
using DbWildcardLicense = ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries.DbWildcardLicense;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    internal class MigrationStepFromDatabase10 : BaseMigrationStep<DatabaseContentV10, DatabaseContentV12>, IMigrationServiceStep
    {
        #region constants
        /// <summary>
        /// Returned unchanged through ImportPackageDirectory, and nothing in this class parses the
        /// string.
        /// </summary>
        private const string RelativePathToPackages = @"DBE12A45-8D12-47CF-BCF3-F8981137F01E";
        #endregion
        #region fields
        /// <summary>
        /// Set once in the constructor and read only by ReadDatabase, which passes it into
        /// DbEngineSettings.
        /// </summary>
        private readonly IDatabaseLocator _DatabaseLocator;
        #endregion
        #region constructor
        ///<summary>
        /// Constructor to initialize the object with the different parameters needed for the object.
        ///</summary>
        ///<param name="databaseLocator">Default constructor parameter needed for DatabaseSchema.</param>
        public MigrationStepFromDatabase10(IDatabaseLocator databaseLocator)
        {
            _DatabaseLocator = databaseLocator;
        }
        #endregion

        #region IMigrationServiceStep interface implementation
        /// <summary>
        /// Reports the constant above as is.
        /// </summary>
        public string ImportPackageDirectory => RelativePathToPackages;
        /// <summary>
        /// A new Version object is built on every read. Together with TargetDbVersion, this marks
        /// the step as going from 1.0 directly to 1.2.
        /// </summary>
        public Version SourceDbVersion => new Version(1, 0);
        public Version TargetDbVersion => new Version(1, 2);
        /// <summary>
        /// Builds a fresh engine on every call, so no connection outlives one ReadDatabase call.
        /// The returned object is the kind of content that Upgrade expects as its argument.
        /// </summary>
        public IDatabaseContent ReadDatabase()
        {
            // Kept in a named local so that the second DbEngineSettings argument shows its
            // purpose; the third argument is the literal true.
            var ignoreMissingDatabaseElements = true;
            var result = new DatabaseContentV10();
            var engine = new DbV10Engine(new DbEngineSettings(_DatabaseLocator, ignoreMissingDatabaseElements, true));

            // When the connection cannot be opened, the method returns the new DatabaseContentV10
            // without throwing, so all seven properties keep their default null.
            if (!engine.OpenConnection())
            {
                return result;
            }

            try
            {
                // Each getter fills one property in the order shown. If one throws, the finally
                // block still closes the connection and the exception leaves the method, so no
                // partly filled result is returned.
                result.Packages = engine.GetPackages();
                result.Documents = engine.GetDocuments();
                result.DeviceTypes = engine.GetDeviceTypes();
                result.Uips = engine.GetUips();
                result.WildcardLicense = engine.GetWilcardLicense();
                result.Licenses = engine.GetLicenses();
                result.Options = engine.GetOptions();
            }
            finally
            {
                engine.CloseConnection();
            }

            // Reached only after all seven getters have returned, with the connection already
            // closed.
            return result;
        }
        #endregion
        #region private methods implementing the mapping of the database content from the context class BaseMigrationStep<TFrom, TTo> to upgrade from database 1.0 to database version 1.2.

        /// <summary>
        /// Every mapping method reads only ContentFrom and assigns its own property of ContentTo,
        /// so none depends on another's output. MapLicenses reads back only the container it has
        /// just created.
        /// </summary>
        protected override void UpgradeContent()
        {
            MapPackages();
            MapDeviceTypes();
            MapUips();
            MapDocuments();
            MapOptions();
            MapWildcards();
            MapLicenses();
        }

        /// <summary>
        /// Mapping method which maps package objects.
        /// </summary>
        private void MapPackages()
        {
            // Select is called directly on ContentFrom.Packages, so this needs a non-null
            // collection, unlike the wildcard and license mappings, which check for null. ToList
            // runs the mapping at once, so ContentTo holds finished 1.2 objects and not a lazy
            // query over the 1.0 content.
            ContentTo.Packages = ContentFrom.Packages
                                            .Select(p => new DbPackage
                                            {
                                                //no changes at all
                                                CertificateStatus = p.CertificateStatus,
                                                PackageGuid       = p.PackageGuid,
                                                FdiTechVersion    = p.FdiTechVersion,
                                                PackageVersion    = p.PackageVersion,
                                                Imported          = p.Imported,
                                                PackageFileName   = p.PackageFileName,
                                                PackageMajorVersion = p.PackageMajorVersion,
                                                SignatureStatus     = p.SignatureStatus,
                                                idPackage           = p.idPackage,
                                                idPackageType       = p.idPackageType
                                            })
                                            .ToList();
        }
        /// <summary>
        /// Mapping method which maps devicetype objects.
        /// </summary>
        private void MapDeviceTypes()
        {
            // Each device type is rebuilt as a 1.2 object together with its nested revisions and
            // communication interfaces, which are also copied into new lists. Both nested
            // collections must be non-null on every source device type, because Select is applied
            // to them without a check. For example, a device type with two revisions and one
            // interface yields one new DbDeviceType holding a two-element list and a one-element
            // list.
            ContentTo.DeviceTypes = ContentFrom.DeviceTypes
                                            .Select(d => new DbDeviceType
                                                         {
                                                             //no changes to the deviceType table
                                                             PackageGuid 		         = d.PackageGuid,
                                                             DeviceTypeGuid              = d.DeviceTypeGuid,
                                                             PackageVersion              = d.PackageVersion,
                                                             DeploymentLocation          = d.DeploymentLocation,
                                                             DeviceClassificationName    = d.DeviceClassificationName,
                                                             DeviceTypeCode              = d.DeviceTypeCode,
                                                             DeviceTypeDate              = d.DeviceTypeDate,
                                                             EddFilePath                 = d.EddFilePath,
                                                             DeviceTypeName              = d.DeviceTypeName,
                                                             LicenseSignature            = d.LicenseSignature,
                                                             LicenseWildcardAssigned     = d.LicenseWildcardAssigned,
                                                             LicenseWildcardCount        = d.LicenseWildcardCount,
                                                             ManufacturerCode            = d.ManufacturerCode,
                                                             ManufacturerName            = d.ManufacturerName,
                                                             NotMaintained               = d.NotMaintained,
                                                             idDeviceType                = d.idDeviceType,
                                                             idLicenseDeviceType         = d.idLicenseDeviceType,
                                                             idPackage                   = d.idPackage,
                                                             idProtocol                  = d.idProtocol,
                                                             //no changes to the devicerevision table
                                                             DeviceRevisions            = d.DeviceRevisions.Select(dr => new DbDeviceRevision
                                                                                             {
                                                                                                DeviceTypeGuid           = dr.DeviceTypeGuid,
                                                                                                DeviceRevision           = dr.DeviceRevision,
                                                                                                idDeviceType             = dr.idDeviceType
                                                                                             })
                                                                                            .ToList(),
                                                            //no changes to the communicationProfile table
                                                            CommunicationInterfaces    = d.CommunicationInterfaces.Select(ci => new DbCommunicationInterface
                                                                                             {
                                                                                                CommunicationProfileName = ci.CommunicationProfileName,
                                                                                                idCommunicationInterface = ci.idCommunicationInterface,
                                                                                                idDeviceType             = ci.idDeviceType,
                                                                                                idCommunicationProfile   = ci.idCommunicationProfile,
                                                                                                Version                  = ci.Version
                                                                                            })
                                                                                            .ToList()
                                                         }
                                            )
                                            .ToList();
        }
        /// <summary>
        /// Mapping method which maps uip objects.
        /// </summary>
        private void MapUips()
        {
            // Copies all sixteen listed properties one to one, Restricted included, into a new
            // list of 1.2 objects.
            ContentTo.Uips = ContentFrom.Uips
                                        .Select(u => new DbUip
                                        {
                                            //no changes to the uip table
                                            PackageGuid = u.PackageGuid,
                                            PackageVersion = u.PackageVersion,
                                            Restricted = u.Restricted,
                                            FdiTechVersion = u.FdiTechVersion,
                                            UipGuid = u.UipGuid,
                                            AssemblyFilePath = u.AssemblyFilePath,
                                            AssemblyMajorVersion = u.AssemblyMajorVersion,
                                            AssemblyName = u.AssemblyName,
                                            AssemblyPublicKeyToken = u.AssemblyPublicKeyToken,
                                            AssemblyVersion = u.AssemblyVersion,
                                            CpuArchitecture = u.CpuArchitecture,
                                            RuntimeName = u.RuntimeName,
                                            UipMajorVersion = u.UipMajorVersion,
                                            UipStyle = u.UipStyle,
                                            UipSystemLabel = u.UipSystemLabel,
                                            UipVersion = u.UipVersion
                                        })
                                        .ToList();
        }
        /// <summary>
        /// Mapping method which maps document objects.
        /// </summary>
        private void MapDocuments()
        {
            // PackageGuid and PackageVersion are copied unchanged along with the document's own
            // fields, so each document keeps the package values it had in the 1.0 content.
            ContentTo.Documents = ContentFrom.Documents
                                        .Select(d => new DbDocument
                                        {
                                            //no changes to the document table mapping
                                            PackageGuid = d.PackageGuid,
                                            PackageVersion = d.PackageVersion,
                                            DocumentFilePath = d.DocumentFilePath,
                                            DocumentGuid = d.DocumentGuid,
                                            DocumentTypeName = d.DocumentTypeName
                                        })
                                        .ToList();
        }
        /// <summary>
        ///  Mapping method which maps option objects.
        /// </summary>
        private void MapOptions()
        {
            // Only the name and the value are copied. Entries keep their source order, and a
            // duplicated option name stays duplicated because nothing here merges entries.
            ContentTo.Options = ContentFrom.Options
                                        .Select(o => new DbOption
                                        {
                                            //no changes to the options table
                                            OptionName = o.OptionName,
                                            OptionValue = o.OptionValue
                                        })
                                        .ToList();
        }
        /// <summary>
        ///  Mapping method which maps wildcard objects.
        /// </summary>
        private void MapWildcards()
        {
            // A missing wildcard license is accepted: null in 1.0 gives null in 1.2. The early
            // return skips the object creation below, which reads fields from the source object.
            if (ContentFrom.WildcardLicense == null)
            {
                ContentTo.WildcardLicense = null;
                return;
            }

            
            // A new object is built, so the 1.2 content shares no wildcard instance with the 1.0
            // content.
            ContentTo.WildcardLicense = new DbWildcardLicense
            {
                //no changes to the wildcardLicense table mapping
                Assigned = ContentFrom.WildcardLicense.Assigned,
                DeviceTypeGuid = ContentFrom.WildcardLicense.DeviceTypeGuid,
                idDeviceType = ContentFrom.WildcardLicense.idDeviceType
            };
        }
        /// <summary>
        /// Mapping method which maps license objects.
        /// </summary>
        private void MapLicenses()
        {
            // As with wildcards, a null Licenses container maps to null. Otherwise a new
            // DbLicenses is built and each of its three lists is mapped separately.
            if (ContentFrom.Licenses == null)
            {
                ContentTo.Licenses = null;
                return;
            }

            ContentTo.Licenses = new DbLicenses();
            // Each sub-list is mapped only when the source has one. A null source list leaves the
            // matching property of the new DbLicenses at that type's initial value, and the other
            // lists are still mapped.
            if (ContentFrom.Licenses.LicenseDeviceTypes != null)
            {
                ContentTo.Licenses.LicenseDeviceTypes = ContentFrom.Licenses.LicenseDeviceTypes
                                                                    .Select(dt => new DbLicenseDeviceType
                                                                    {
                                                                        DeviceTypeName = dt.DeviceTypeName,
                                                                        ManufacturerCode = dt.ManufacturerCode,
                                                                        Published = dt.Published,
                                                                        NotMaintained = dt.NotMaintained,
                                                                        idLicenseDeviceType= dt.idLicenseDeviceType,
                                                                        DeviceTypeCode = dt.DeviceTypeCode,
                                                                        IdProtocol = dt.IdProtocol,
                                                                        DeviceClassification = dt.DeviceClassification,
                                                                        Signature = dt.Signature,
                                                                        idLicenseManufacturer = dt.idLicenseManufacturer
                                                                    })
                                                                    .ToList();
            }
            // Manufacturers are copied with code, name and protocol id into a new list that is
            // independent of the device type list mapped above.
            if (ContentFrom.Licenses.LicenseManufacturers != null)
            {
                ContentTo.Licenses.LicenseManufacturers = ContentFrom.Licenses.LicenseManufacturers
                                                                    .Select(lm => new DbLicenseManufacturer
                                                                                  {
                                                                                        ManufacturerCode = lm.ManufacturerCode,
                                                                                        ManufacturerName = lm.ManufacturerName,
                                                                                        IdProtocol = lm.IdProtocol
                                                                                  })
                                                                    .ToList();
            }
            // Each new DbLicense gets only Version, Imported and Published from its source; no
            // other member of the 1.2 type is set here.
            if (ContentFrom.Licenses.Licenses != null)
            {
                ContentTo.Licenses.Licenses = ContentFrom.Licenses.Licenses
                                                                    .Select(l => new DbLicense
                                                                    {
                                                                        //no changes to the license table
                                                                        Version = l.Version,
                                                                        Imported = l.Imported,
                                                                        Published = l.Published
                                                                    })
                                                                    .ToList();
            }
        }
        #endregion
    }
}
