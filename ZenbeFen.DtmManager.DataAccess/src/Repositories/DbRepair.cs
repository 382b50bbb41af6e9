/*
 * Restores a database by copying a template file from one locator's path to another's, creating
 * the target directory first when it does not exist.
 */
using System;
using System.IO;
using ZenbeFen.DtmManager.Interfaces;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    internal class DbRepair
    {
        private readonly ILocator _DbLocator;
        private readonly ILocator _RepairLocator;

        public DbRepair(ILocator dbLocator, ILocator repairLocator)
        {
            _DbLocator = dbLocator;
            _RepairLocator = repairLocator;
        }

        /// <summary>
        /// Returns false when any step inside the try throws, such as a missing template or a
        /// locked target, and true otherwise, overwriting any existing file. GetDirectoryName can
        /// return null or empty for a root or a bare file name, and the check then skips directory
        /// creation.
        /// </summary>
        public bool TryRepair()
        {
            var success = true;
            var dbLocation = _DbLocator.GetLocation();
            var repairLocation = _RepairLocator.GetLocation();
            try
            {
                var directory = Path.GetDirectoryName(dbLocation);

                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                File.Copy(repairLocation, dbLocation, overwrite: true);
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }
    }
}
