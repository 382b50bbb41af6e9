using System.Linq;
using System.Data;
using System.Dynamic;

using Dapper;

using ZenbeFen.DtmManager.Interfaces;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;

namespace ZenbeFen.DtmManager.Infrastructure.DataBase.Commands
{
    public class LatestImportedLicenseQuery : IDbQuery<License.Columns>
    {
        public License.Columns Execute(IDbConnection connection, IDbTransaction transaction = null)
        {
            // the ordering by published and imported column values is a kind of a logical "hack" (or "trick" if you like it better) to provide more determinism in cases where
            //  more than a 1 (one) license "imported" record is available
            var sql = @"SELECT " + License.IdLicense + ", " + License.Version + ", " + License.Published + ", " + License.Imported + " FROM " + License.TableName +
                      " ORDER BY " + License.Published + " DESC, " + License.Imported + " DESC LIMIT 1";

            // Returns null when the license table is empty; with several rows, the latest
            // Published wins and Imported breaks ties.
            return connection.Query<License.Columns>(sql, null, transaction).FirstOrDefault();
        }
    }
}
