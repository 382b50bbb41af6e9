/*
 * Pairs one parameter entry with its resolved data info and optional text; both stay null for
 * constant entries.
 */
using ZenbeFen.FdiDtm.ProtocolProfibus.Gsd.Parser;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd
{
    internal class GsdParam
    {
        public GsdParam(IExtUserParamData param)
        {
            Param = param;
        }

        public IExtUserParamData Param { get; set; }
        public ExtUserPrmDataInfo ParamInfo { get; set; }

        public PrmText ParamText { get; set; }
    }
}
