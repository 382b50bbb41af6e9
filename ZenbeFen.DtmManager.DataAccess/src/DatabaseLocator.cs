/*
 * Provides the fixed path of the working database file, computed once from the directory of this
 * assembly.
 */
using ZenbeFen.DtmManager.Interfaces;
using ZenbeFen.FdiDtm.Common.Extension;
using System.IO;
using ZenbeFen.DtmManager.DataAccess.Repositories;

namespace ZenbeFen.DtmManager.DataAccess
{
    internal class DatabaseLocator : IDatabaseLocator
    {
        private static readonly string Location;


        /// <summary>
        /// Runs once for the type, so every instance returns the same string: the ToDtmDataPath
        /// form of the assembly directory, then a Core subfolder, then the same file name that
        /// DbRepairLocator uses.
        /// </summary>
        static DatabaseLocator()
        {
            var path = typeof(DatabaseLocator).Assembly.Location;     
            var directory = Path.GetDirectoryName(path);
            var dataDirectory = directory.ToDtmDataPath(); 
            
            Location = Path.Combine(dataDirectory, "Core", "6DDCA934-6119-443A-B5F9-FE5DBE0DFF08");
        }

        public string GetLocation()
        {
            return Location;
        }
    }
}
