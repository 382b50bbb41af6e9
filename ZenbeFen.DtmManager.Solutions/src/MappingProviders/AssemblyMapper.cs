/*
 * Converts an Assembly table row into an AssemblyObject transfer object as an extension method,
 * copying the key, the assembly file path and the assembly name one to one.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class AssemblyMapper
    {
        public static AssemblyObject MapToDto(this Assembly.Columns entity)
        {
            return new AssemblyObject
            {
                Id = entity.idAssembly,
                AssemblyFilePath = entity.AssemblyFilePath,
                AssemblyName = entity.AssemblyName,
            };
        }
    }
}
