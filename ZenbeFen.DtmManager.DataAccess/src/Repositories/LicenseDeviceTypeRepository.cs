/*
 * Reads licensed device types joined with their manufacturer and protocol, finds one licensed type
 * by its codes, and links DeviceType rows to a licensed type by GUID. The statements are assembled
 * from the table and column constants in Tables rather than written out.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using ZenbeFen.DtmManager.Infrastructure.DataBase;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using Dapper;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class LicenseDeviceTypeRepository : GenericRepositoryBase<LicenseDeviceType.Columns>, ILicenseDeviceTypeRepository
    {

        public LicenseDeviceTypeRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, LicenseDeviceType.TableName)
        {
        }

        public IEnumerable<RegisteredDeviceType> GetLicensedDeviceTypes()
        {
            // The left joins keep a licensed type whose manufacturer or protocol row is missing,
            // with nulls in those columns. The aliases ManufacturerId, DeviceTypeId, Protocol and
            // Classification let the selected columns map onto RegisteredDeviceType by name. The
            // protocol comes back as its name, reached through the manufacturer's protocol id.
            return Connection.QueryEntitySafe<RegisteredDeviceType>(new CommandDefinition("SELECT " +
                                                                                          LicenseManufacturer.ManufacturerCode + " as ManufacturerId, " +
                                                                                          LicenseDeviceType.DeviceTypeCode + " as DeviceTypeId, " +
                                                                                          LicenseDeviceType.DeviceTypeName + ", " +
                                                                                          Protocol.ProtocolName + " as Protocol, " +
                                                                                          LicenseDeviceType.DeviceClassification + " as Classification, " +
                                                                                          LicenseDeviceType.Published + ", " +
                                                                                          LicenseDeviceType.Signature + " FROM " +
                                                                                          LicenseDeviceType.TableName + " LEFT JOIN " +
                                                                                          LicenseManufacturer.TableName + " ON " +
                                                                                          LicenseDeviceType.TableName + "." + LicenseDeviceType.IdLicenseManufacturer + " = " +
                                                                                          LicenseManufacturer.TableName + "." + LicenseManufacturer.idLicenseManufacturer + " LEFT JOIN " +
                                                                                          Protocol.TableName + " ON " +
                                                                                          LicenseManufacturer.TableName + "." + LicenseManufacturer.IdProtocol + " = " +
                                                                                          Protocol.TableName + "." + Protocol.IdProtocol));
        }

        public LicenseDeviceType.Columns GetLicensedDeviceType(int deviceType, int manufacturer, int protocol)
        {
            // The three arguments are formatted straight into the text as {7}, {8} and {9}, and
            // protocol is compared with the manufacturer's protocol id, not a name. Example:
            // deviceType 12, manufacturer 34 and protocol 2 give WHERE DeviceTypeCode=12 AND
            // ManufacturerCode=34 AND IdProtocol=2, using the column names from the constants.
            string sql = string.Format("SELECT * FROM {0} LEFT JOIN {1} ON {0}.{2}={1}.{3} WHERE {4}={7} AND {5}={8} AND {6}={9} LIMIT 1",
                                       LicenseDeviceType.TableName,
                                       LicenseManufacturer.TableName,
                                       LicenseDeviceType.IdLicenseManufacturer,
                                       LicenseManufacturer.idLicenseManufacturer,
                                       LicenseDeviceType.DeviceTypeCode,
                                       LicenseManufacturer.ManufacturerCode,
                                       LicenseManufacturer.IdProtocol,
                                       deviceType,
                                       manufacturer,
                                       protocol);

            // LIMIT 1 together with FirstOrDefault yields one match, or the default when none
            // exists.
            return Connection.QueryEntitySafe<LicenseDeviceType.Columns>(sql).FirstOrDefault();
        }

        public void UpdateLicenseDeviceTypeWithGuid(string guid, long idLicenseDeviceType)
        {

            // Writes to the DeviceType table, not to this repository's table: the row whose GUID
            // equals guid gets its license device type id set. A GUID with no matching row changes
            // nothing and raises no error.
            string sql = string.Format("UPDATE {0} SET {1}=@idLicenseDeviceType WHERE {2}=@guid",
                                       DeviceType.TableName,
                                       DeviceType.idLicenseDeviceType,
                                       DeviceType.DeviceTypeGuid);

            Connection.Execute(sql, new { idLicenseDeviceType, guid }, Transaction);
        }
    }
}
