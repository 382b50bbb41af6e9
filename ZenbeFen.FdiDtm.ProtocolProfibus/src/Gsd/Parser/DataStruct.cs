/*
 * Defines the value kinds a GSD extended parameter can have, plus two small contracts: one
 * exposing a parameter's kind, one exposing a settable offset and a constancy flag.
 */
namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser
{
    internal enum GsdParamTypeEnum
    {
        Bit,
        BitArea,
        Signed8,
        Signed16,
        Signed32,
        Unsigned8,
        Unsigned16,
        Unsigned32,
        Boolean,
        OctetString
    }

    internal interface IGsdExtParam
    {
        GsdParamTypeEnum ParamType { get; }
    }

    internal interface IExtUserParamData
    {
        int Offset { get; set; }
        bool IsConst { get; }
    }
}
