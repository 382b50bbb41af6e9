/*
 * Turns stored device revision rows into a list of Version objects, one per row in input order,
 * with no filtering or deduplication. SetDevRevisions must supply the rows before Map, and
 * GetDeviceRevisions returns null until then.
 */
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using System;
using System.Collections.Generic;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers
{
    class DevRevMapper
    {
        private IEnumerable<DbDeviceRevision> _DbDeviceRevisions;
        private List<Version> _DeviceRevisions;

        public void Map()
        {
            var deviceRevisions = new List<Version>();

            foreach (var deviceRevision in _DbDeviceRevisions)
            {
                // Each row's DeviceRevision string is handed to the Version constructor without
                // any prior check.
                deviceRevisions.Add(new Version(deviceRevision.DeviceRevision));
            }

            _DeviceRevisions = deviceRevisions;
        }

        public List<Version> GetDeviceRevisions()
        {
            return _DeviceRevisions;
        }

        public void SetDevRevisions(IEnumerable<DbDeviceRevision> dbDeviceRevisions)
        {
            _DbDeviceRevisions = dbDeviceRevisions;
        }
    }
}
