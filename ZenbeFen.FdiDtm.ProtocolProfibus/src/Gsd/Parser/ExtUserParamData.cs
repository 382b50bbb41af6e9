/*
 * Two kinds of parameter entry keyed by byte offset: one carries a reference number to be resolved
 * against the document's data info list, the other carries literal bytes. IsConst is fixed per
 * type, and callers use it to pick the cast.
 */
namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    internal class ExtUserParamDataRef : IExtUserParamData
    {
        public ExtUserParamDataRef(int offset, int referenceNumber)
        {
            Offset = offset;
            ReferenceNumber = referenceNumber;
        }

        public int Offset { get; set; }
        public int ReferenceNumber { get; set; }
        public bool IsConst { get { return false; } }
    }

    internal class ExtUserParamDataConst : IExtUserParamData
    {
        public ExtUserParamDataConst(int offset, byte[] data)
        {
            Offset = offset;
            Data = data;
        }

        public int Offset { get; set; }
        public byte[] Data { get; set; }
        public bool IsConst { get { return true; } }
    }
}
