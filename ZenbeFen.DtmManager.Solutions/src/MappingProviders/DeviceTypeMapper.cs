/*
 * Converts device types in both directions between table rows and transfer objects. One
 * MapToEntity overload builds a row from a device type read from a DeviceTypeSet container.
 * MapToDto turns a row into a DeviceTypeObject, and the second MapToEntity turns such an object
 * back into a row, adding the package key when a package is attached.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class DeviceTypeMapper
    {
        public static DeviceType.Columns MapToEntity(this Interfaces.DataObjects.DataContainer.DeviceTypeSet.DeviceType dto)
        {
            // The container's Id becomes DeviceTypeGuid, and its Date fills DeviceTypeDate;
            // idDeviceType and idPackage are not assigned, so they keep their default values.
            return new DeviceType.Columns
            {
                DeviceTypeCode = dto.DeviceTypeCode,
                DeviceTypeGuid = dto.Id,
                DeviceTypeName = dto.Name,
                DeviceTypeDate = dto.Date,
                DeploymentLocation = dto.DeploymentLocation,
                EddFilePath = dto.EddFilePath
            };
        }

        public static DeviceTypeObject MapToDto(this DeviceType.Columns entity)
        {
            // DeviceTypeDate and idPackage are not carried into the transfer object.
            return new DeviceTypeObject
            {
                Id = entity.idDeviceType,
                DeviceTypeGuid = entity.DeviceTypeGuid,
                DeviceTypeName = entity.DeviceTypeName,
                DeviceTypeCode = entity.DeviceTypeCode,
                DeploymentLocation = entity.DeploymentLocation,
                EddFilePath = entity.EddFilePath,
            };
        }

        public static DeviceType.Columns MapToEntity(this DeviceTypeObject dto)
        {
            var entity = new DeviceType.Columns
            {
                idDeviceType = dto.Id,
                DeviceTypeGuid = dto.DeviceTypeGuid,
                DeviceTypeName = dto.DeviceTypeName,
                DeviceTypeCode = dto.DeviceTypeCode,
                DeploymentLocation = dto.DeploymentLocation,
                EddFilePath = dto.EddFilePath
            };

            // The package key is copied only when a package is attached; otherwise idPackage keeps
            // its default value.
            if (dto.Package != null)
            {
                entity.idPackage = dto.Package.Id;
            }

            return entity;
        }
    }
}
