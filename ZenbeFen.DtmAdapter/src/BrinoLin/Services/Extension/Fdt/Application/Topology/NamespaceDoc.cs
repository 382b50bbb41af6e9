using System.Runtime.CompilerServices;

namespace ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology
{
    /// <summary>
    /// Holds no code. It exists only as a place for documentation of this namespace.
    /// </summary>
    class NamespaceDoc
    {
    }
}
