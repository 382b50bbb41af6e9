/*
 * Builds license device type transfer objects from database rows reached through the data access
 * facade. Each mapped row is enriched with whether any device type references it, plus its license
 * manufacturer and that manufacturer's protocol. Both public entry points funnel into the private
 * per-row builder, which issues further repository queries for every row it builds.
 */
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.DtmManager.Interfaces.Services;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;
using ZenbeFen.DtmManager.Solutions.MappingProviders;
using LicenseDeviceTypeColumns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.LicenseDeviceType.Columns;
using LicenseManufacturerColumns = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.LicenseManufacturer.Columns;
using Protocol = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Protocol;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    public class LicenseDeviceTypeService : ILicenseDeviceTypeService
    {
        private readonly IDataAccessService _DataAccessService;
        public LicenseDeviceTypeService(IDataAccessService dataAccessService)
        {
            _DataAccessService = dataAccessService;
        }


        /// <summary>
        /// Uses yield, so the per-row repository queries run lazily as the caller iterates, and
        /// they run again on every new enumeration of the result.
        /// </summary>
        public IEnumerable<LicenseDeviceTypeObject> GetLicenseDeviceTypes()
        {
            IEnumerable<LicenseDeviceTypeColumns> licenseDeviceTypeDbSet = _DataAccessService.DataBaseFacade.LicenseDeviceTypeRepository.GetAll();

            foreach (LicenseDeviceTypeColumns licenseDeviceType in licenseDeviceTypeDbSet)
            {
                LicenseDeviceTypeObject dto = GetLicenseDeviceType(licenseDeviceType);
                yield return dto;
            }
        }


        /// <summary>
        /// The row is mapped first, and the resulting object then receives IsItUsed and
        /// LicenseManufacturer, each filled by a separate query.
        /// </summary>
        private LicenseDeviceTypeObject GetLicenseDeviceType(LicenseDeviceTypeColumns licenseDeviceType)
        {
            LicenseDeviceTypeObject dto = LicenseDeviceTypeMapper.MapToDto(licenseDeviceType);
            dto.IsItUsed = IsLicenseDeviceTypeUsed(licenseDeviceType);
            dto.LicenseManufacturer = GetLicenseManufacturer(licenseDeviceType);
            return dto;
        }


        private bool IsLicenseDeviceTypeUsed(LicenseDeviceTypeColumns licenseDeviceType)
        {
            // True as soon as at least one device type row carries this idLicenseDeviceType; Any
            // stops at the first match.
            return _DataAccessService.DataBaseFacade.DeviceTypeRepository.Find(x => x.idLicenseDeviceType == licenseDeviceType.idLicenseDeviceType).Any();
        }


        private LicenseManufacturerObject GetLicenseManufacturer(LicenseDeviceTypeColumns licenseDeviceType)
        {
            // First throws InvalidOperationException if no license manufacturer matches
            // idLicenseManufacturer, so every license device type must point at an existing
            // manufacturer row.
            LicenseManufacturerColumns licenseManufacturerDb = _DataAccessService.DataBaseFacade.LicenseManufacturerRepository.Find(x => x.idLicenseManufacturer == licenseDeviceType.idLicenseManufacturer, 1).First();
            LicenseManufacturerObject dto = LicenseManufacturerMapper.MapToDto(licenseManufacturerDb);
            dto.Protocol = GetProtocol(licenseManufacturerDb.idProtocol);
            return dto;
        }


        private ProtocolObject GetProtocol(long idProtocol)
        {
            // A missing protocol does not fail: a placeholder holding only the id is mapped and
            // flagged IsUnknown, e.g. id 7 absent yields a dto with id 7 and IsUnknown true.
            Protocol.Columns protocolDb = _DataAccessService.DataBaseFacade.ProtocolRepository.Find(x => x.idProtocol == idProtocol, 1).FirstOrDefault();
            bool isUnknown = false;

            if (protocolDb == null)
            {
                protocolDb = new Protocol.Columns { idProtocol = idProtocol };
                isUnknown = true;
            }

            ProtocolObject dto = ProtocolMapper.MapToDto(protocolDb);
            dto.IsUnknown = isUnknown;
            return dto;
        }


        public LicenseDeviceTypeObject GetLicenseDeviceType(long id)
        {
            LicenseDeviceTypeColumns licenseDeviceTypeDb = _DataAccessService.DataBaseFacade.LicenseDeviceTypeRepository.FindById(id);

            return GetLicenseDeviceType(licenseDeviceTypeDb);
        }
    }
}
