/*
 * Channel kind, with Unknown as the first value and the default.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology
{
    internal enum DtmChannelType
    {
        Unknown,
        Process,
        Communication
    }
}
