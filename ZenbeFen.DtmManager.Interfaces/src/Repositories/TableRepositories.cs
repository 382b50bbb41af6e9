/*
 * Declares one repository interface per database table, each fixing IGenericRepository to that
 * table's Columns type. None adds members, so all tables share the same generic operations; the
 * separate interfaces only give each table its own type to register and request.
 */
namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;

    /// <summary>
    /// Assembly here is the table under Tables, not System.Reflection.Assembly, which this file
    /// does not import.
    /// </summary>
    public interface IAssemblyRepository : IGenericRepository<Tables.Assembly.Columns>
    {
    }

    public interface ICommunicationInterfaceRepository : IGenericRepository<Tables.CommunicationInterface.Columns>
    {
    }

    public interface ICommunicationProfileRepository : IGenericRepository<Tables.CommunicationProfile.Columns>
    {
    }

    public interface IDeviceClassificationRepository : IGenericRepository<Tables.DeviceClassification.Columns>
    {
    }

    public interface IDeviceManufacturerRepository : IGenericRepository<Tables.DeviceManufacturer.Columns>
    {
    }

    public interface IDeviceTypeDocumentRepository : IGenericRepository<Tables.DeviceTypeDocument.Columns>
    {
    }

    public interface IDeviceTypeRevisionRepository : IGenericRepository<Tables.DeviceTypeRevision.Columns>
    {
    }

    public interface IDocumentRepository : IGenericRepository<Tables.Document.Columns>
    {
    }

    public interface IDocumentTypeRepository : IGenericRepository<Tables.DocumentType.Columns>
    {
    }

    public interface ILicenseManufacturerRepository : IGenericRepository<Tables.LicenseManufacturer.Columns>
    {
    }

    public interface ILicenseRepository : IGenericRepository<Tables.License.Columns>
    {
    }

    public interface IPackageRepository : IGenericRepository<Tables.Package.Columns>
    {
    }

    public interface IPackageTypeRepository : IGenericRepository<Tables.PackageType.Columns>
    {
    }

    public interface IRuntimeRepository : IGenericRepository<Tables.Runtime.Columns>
    {
    }

    /// <summary>
    /// Option rows include the passwords that DefaultCrypter encrypts and decrypts with the project
    /// key.
    /// </summary>
    public interface IOptionRepository : IGenericRepository<Tables.Option.Columns>
    {
    }

    /// <summary>
    /// Its rows list packages excused from checks, with the excused checks stored as
    /// PackageExceptionType bits in ExceptionType.
    /// </summary>
    public interface IPackageExceptionRepository : IGenericRepository<Tables.PackageException.Columns>
    {
    }

    public interface ITranslationKeyRepository : IGenericRepository<Tables.TranslationKey.Columns>
    {
    }

    public interface ITranslationTextRepository : IGenericRepository<Tables.TranslationText.Columns>
    {
    }
}
