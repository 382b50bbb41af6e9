/*
 * Holds one device type package as flat public string fields, so revisions and protocols each
 * arrive as a single string; JsonResultAdd.added and JsonResultList.packages hold lists of it.
 */
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.iDtm.JsonTypes
{
    public class JsonDeviceType
    {
        public string packageLocation;
        public string packageId;
        public string packageVersion;
        public string fdiTechnologyVersion;
        public string manufacturerName;
        public string manufacturerCode;
        public string deviceTypeGuid;
        public string deviceTypeName;
        public string deviceTypeCode;
        public string deviceTypeCommunicationProtocols;
        public string deviceTypeRevisionList;
        public string deploymentLocation;
    }
}
