/*
 * Provides the path of the template database file that sits beside this assembly, computed once in
 * the static constructor; DbRepair copies this file over the working database.
 */
using System.IO;
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    internal class DbRepairLocator : ILocator
    {
        private static readonly string Location;

        static DbRepairLocator()
        {
            Location = Path.Combine(Path.GetDirectoryName(typeof(DbRepairLocator).Assembly.Location),
                "6DDCA934-6119-443A-B5F9-FE5DBE0DFF08");
        }

        public string GetLocation()
        {
            return Location;
        }
    }
}
