/*
 * Plain property bag with no logic; every column is a string except the integer key idAssembly,
 * and the major version is kept apart from the full version.
 */
namespace ZenbeFen.idtm.Database
{
    /// <summary>
    /// Represents row in Assembly table.
    /// </summary>
    internal sealed class DbAssembly
    {
        public int idAssembly { get; set; }

        public string AssemblyName { get; set; }

        public string AssemblyPublicKeyToken { get; set; }

        public string AssemblyVersion { get; set; }

        public string AssemblyMajorVersion { get; set; }

        public string AssemblyFilePath { get; set; }
    }
}
