/*
 * Replaces the wildcard license entry. It empties the table, resolves a manufacturer code and then
 * a device type code to their internal ids, and inserts one row for that device type stamped with
 * the current time. Any lookup that finds no row, or more than one, throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;
using Dapper;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class WildcardLicenseRepository : GenericRepositoryBase<WildcardLicense.Columns>, IWildcardLicenseRepository
    {
        public WildcardLicenseRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, WildcardLicense.TableName)
        {
        }

        public void AddWildcardLicense(int manufacturerCode, int deviceTypeCode)
        {
            // Runs before any lookup, so a failing code leaves the table empty; after success the
            // table holds exactly the one new row.
            string truncateSql = string.Format("DELETE FROM {0}", WildcardLicense.TableName);
            Connection.Query(truncateSql);

            string sqlSelectManufacturerId = string.Format("SELECT {0} FROM {1} WHERE {2} = '{3}'",
                                           DeviceManufacturer.idManufacturer,
                                           DeviceManufacturer.TableName,
                                           DeviceManufacturer.ManufacturerCode,
                                           manufacturerCode);
            List<long> manufacturerIdTable = Connection.Query<long>(sqlSelectManufacturerId).ToList();
            // Zero matches means the code is unknown, and more than one means the manufacturer
            // table holds the code more than once; both throw.
            if (manufacturerIdTable.Count == 0)
            {
                throw new ArgumentException(string.Format("Manufacturer with code '{0}' not found", manufacturerCode));
            }
            if (manufacturerIdTable.Count > 1)
            {
                throw new ArgumentException(string.Format("Database inconsistency. Manufacturer with code '{0}' present {1} times. Expected only one", manufacturerCode, manufacturerIdTable.Count));
            }
            // The device type is looked up under the resolved manufacturer id, so the same device
            // type code under another manufacturer does not match.
            string sqlSelectDeviceTypeId = string.Format("SELECT {0} FROM {1} WHERE {2} = '{3}' AND {4} = {5}",
                                           DeviceType.idDeviceType,
                                           DeviceType.TableName,
                                           DeviceType.idManufacturer,
                                           manufacturerIdTable[0],
                                           DeviceType.DeviceTypeCode,
                                           deviceTypeCode);
            List<long> deviceTypeIdTable = Connection.Query<long>(sqlSelectDeviceTypeId).ToList();
            if (deviceTypeIdTable.Count == 0)
            {
                throw new ArgumentException(string.Format("Device type with code '{0}' not found", deviceTypeCode));
            }
            if (deviceTypeIdTable.Count > 1)
            {
                throw new ArgumentException(string.Format("Database inconsistency. Device type with code '{0}' present {1} times", deviceTypeCode, deviceTypeIdTable.Count));
            }
            // Assigned is written from DateTime.Now in the round-trip "o" format, which is local
            // time with its UTC offset. Both values are quoted as text literals in the statement.
            string insertSql = string.Format("INSERT INTO {0} ({1}, {2}) VALUES ('{3}', '{4}');",
                                             WildcardLicense.TableName,
                                             WildcardLicense.idDeviceType,
                                             WildcardLicense.Assigned,
                                             deviceTypeIdTable[0],
                                             DateTime.Now.ToString("o"));
            Connection.Query(insertSql);
        }
    }
}
