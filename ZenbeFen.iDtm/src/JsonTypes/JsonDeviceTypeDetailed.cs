/*
 * Repeats every JsonDeviceType field instead of inheriting them, then adds a classification, an
 * EDD file path, and arrays of documents and UIP entries; JsonResultListDetailed.packages holds
 * lists of it.
 */
namespace ZenbeFen.iDtm.JsonTypes
{
    public class JsonDeviceTypeDetailed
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
        public string deviceTypeClassification;
        public string eddFilePath;
        /// <summary>
        /// Nothing here initializes these arrays, so they stay null until assigned.
        /// </summary>
        public JsonDocument[] documentList;
        public JsonUipInfo[] uipList;
    }
}
