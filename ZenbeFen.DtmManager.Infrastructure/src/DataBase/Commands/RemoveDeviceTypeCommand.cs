using System.Data;
using System.Linq;

using Dapper;

using ZenbeFen.DtmManager.Interfaces;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;

namespace ZenbeFen.DtmManager.Infrastructure.DataBase.Commands
{
    /// <summary>
    /// Removes one device type and its dependent rows, and removes the package and unused
    /// assemblies when nothing else refers to them.
    /// </summary>
    public class RemoveDeviceTypeCommand : ZenbeFen.DtmManager.Interfaces.IDbCommand
    {
        private readonly DeviceType.Columns _DeviceType;

        public RemoveDeviceTypeCommand(DeviceType.Columns deviceType)
        {
            _DeviceType = deviceType;
        }

        public void Execute(IDbConnection connection, IDbTransaction transaction = null)
        {
            // Delete the device type record, the associated CIs, revisions, documents and wildcard licenses based on the idPackage and idDeviceType

            var sql = @"DELETE FROM " + DeviceType.TableName +
                      " WHERE " + DeviceType.idDeviceType + "=@idDeviceType;" +
                      "DELETE FROM " + CommunicationInterface.TableName +
                      " WHERE " + CommunicationInterface.idDeviceType + "=@idDeviceType;" +
                      "DELETE FROM " + DeviceTypeRevision.TableName +
                      " WHERE " + DeviceTypeRevision.idDeviceType + "=@idDeviceType;" +
                      "DELETE FROM " + Document.TableName +
                      " WHERE " + Document.idPackage + "=@idPackage;" +
                      "DELETE FROM " + WildcardLicense.TableName +
                      " WHERE " + WildcardLicense.idDeviceType + "=@idDeviceType";

            // Documents are removed by package, not by device type, so this drops every document
            // of the package even if other device types remain in it.
            connection.Execute(sql, new { _DeviceType.idDeviceType, _DeviceType.idPackage }, transaction);
            
            // Check for other device types within the idPackage; if there aren't any then delete the package record
            sql = @"SELECT COUNT(*) FROM " + DeviceType.TableName +
                  " WHERE " + DeviceType.idPackage + "=@idPackage;";

            // This count has to run after the device type delete above, otherwise the row being
            // removed would still be counted and the package would never be deleted.
            if ((connection.Query<int>(sql, new {_DeviceType.idDeviceType, _DeviceType.idPackage}, transaction)).Single() == 0)
            {
                sql = @"DELETE FROM " + Package.TableName +
                      " WHERE " + Package.idPackage + "=@idPackage;";

                connection.Execute(sql, new { _DeviceType.idDeviceType, _DeviceType.idPackage }, transaction);
            }

            // Iterate the UIPs of the package, remove them and remove their assemblies when no other UIP references them
            sql = @"SELECT " + Uip.idUip + ", " + Uip.UipGuid + ", " + Uip.idAssembly +
                  " FROM " + Uip.TableName +
                  " WHERE " + Uip.idPackage + "=@idPackage;";

            // UIPs are read by package and removed even when other device types of the package
            // remain.
            var uips = connection.Query(sql, new {_DeviceType.idPackage}, transaction);

            foreach (var uip in uips)
            {
                // Determine whether a UIP is referenced elsewhere
                var sql2 = @"SELECT COUNT(*) FROM " + Uip.TableName +
                           " WHERE " + Uip.UipGuid + "=@UipGuid;";
                
                // The count is taken before this UIP's own row is deleted, so a result of 1 means
                // only this row carries the GUID.
                var result = (connection.Query<int>(sql2, new { uip.UipGuid }, transaction)).Single();

                sql = @"DELETE FROM " + Uip.TableName +
                      " WHERE " + Uip.idUip + "=@idUip;";

                // The delete has to come after the count above; in the reverse order the threshold
                // of 1 would be wrong.
                connection.Execute(sql, new { uip.idUip }, transaction);
                
                // If there are no other UIPs with the same GUID then delete the associated assembly
                if (result == 1)
                {
                    sql = @"DELETE FROM " + Assembly.TableName +
                          " WHERE " + Assembly.idAssembly + "=@idAssembly;";
                    connection.Execute(sql, new { uip.idAssembly }, transaction);
                }
            }
        }
    }
}
