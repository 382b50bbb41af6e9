/*
 * Holds summary data for one package: id, version, manufacturer, device type code, a single
 * protocol and an ehdtSupported flag.
 */
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.iDtm.JsonTypes
{
    public class JsonPackageInfo
    {
        public string packageId;
        public string packageVersion;
        public string manufacturerName;
        public string manufacturerCode;
        public string deviceTypeCode;
        public string deviceTypeCommunicationProtocol;
        public bool ehdtSupported;
    }
}
