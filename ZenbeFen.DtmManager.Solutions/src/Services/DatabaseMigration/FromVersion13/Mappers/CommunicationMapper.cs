/*
 * Converts stored communication interface rows into CommunicationInterface objects, keeping only
 * rows whose profile name parses as a CommunicationProfile value. Callers pass the rows with
 * SetCommInterfaces, run Map, then read the result with GetCommInterfaces, which returns null
 * until Map has run.
 */
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries;
using System;
using System.Collections.Generic;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using CommunicationProfile = ZenbeFen.FdiDtm.Common.CommunicationProfile;
using CommunicationInterface = ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet.CommunicationInterface;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Mappers
{
    class CommunicationMapper
    {
        private IEnumerable<DbCommunicationInterface> _DbCommInterfaces;
        private List<CommunicationInterface> _CommInterfaces;

        public void Map()
        {
            var commInterfaces = new List<CommunicationInterface>();
            
            foreach (var commInterface in _DbCommInterfaces)
            {
                CommunicationProfile profile;
                // Enum.TryParse is case-sensitive here and fails on null, empty or unknown names,
                // so those rows are dropped, though a purely numeric string also succeeds. The
                // parsed value itself is not used, because Profile below gets the original string.
                if (Enum.TryParse(commInterface.CommunicationProfileName, out profile))
                {
                    var communicationInterface = new CommunicationInterface
                    {
                        Profile = commInterface.CommunicationProfileName,
                        Version = commInterface.Version
                    };
                    commInterfaces.Add(communicationInterface);
                }
            }        
            
            _CommInterfaces = commInterfaces;
        }

        public List<CommunicationInterface> GetCommInterfaces()
        {
            return _CommInterfaces;
        }

        public void SetCommInterfaces(IEnumerable<DbCommunicationInterface> dbCommInterfaces)
        {
            _DbCommInterfaces = dbCommInterfaces;
        }
    }
}
