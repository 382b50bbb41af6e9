/*
 * One entry of JsonDeviceTypeDetailed.documentList, with plain string fields.
 */
namespace ZenbeFen.iDtm.JsonTypes
{
    public class JsonDocument
    {
        public string type;
        public string guid;
        public string filePath;
        public string source;
    }
}
