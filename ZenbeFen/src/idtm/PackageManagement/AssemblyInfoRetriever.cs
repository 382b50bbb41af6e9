/*
 * Produces the name, public key token and version of a UIP assembly, choosing how by the runtime
 * string. GetInfo switches on the PackageUipInfo runtime constants. The HTML runtime gets fixed
 * placeholder details that use the path as the name. The CLR4 runtime reads the real values
 * through TryLoad. Any other runtime, or a failed read, yields the shared Empty instance.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace ZenbeFen.idtm.PackageManagement
{
    public static class AssemblyInfoRetriever
    {
        public class FdiAssemblyInfo
        {
            public readonly string Name;
            public readonly string TokenHexString;
            public readonly string Version;
            public readonly string MajorVersion;
            public readonly bool   CouldBeUsed;

            public FdiAssemblyInfo(string name, string tokenHexString, Version version, bool couldBeUsed = false)
            {
                CouldBeUsed = couldBeUsed;
                Name = name;
                TokenHexString = tokenHexString;
                if (couldBeUsed)
                {
                    Version = version.ToString();
                    MajorVersion = version.Major.ToString();
                }
                else
                {
                    Version = null;
                    MajorVersion = null;
                }
            }
            public FdiAssemblyInfo(string name)
            {
                Name = name;
                TokenHexString = "";
                Version = "1.0.0";
                MajorVersion = "1";
                CouldBeUsed = true;
            }

            /// <summary>
            /// Shared unusable instance with every string field null and CouldBeUsed false,
            /// returned for unknown runtimes and for assemblies that could not be read.
            /// </summary>
            public static readonly FdiAssemblyInfo Empty = new FdiAssemblyInfo(null, null, null);
        }

        public static FdiAssemblyInfo GetInfo(string assemblyPath, string runtime)
        {
            FdiAssemblyInfo info;

            switch (runtime)
            {
                case PackageUipInfo.RuntimeHtml1:
                    info = new FdiAssemblyInfo(assemblyPath);
                    break;

                case PackageUipInfo.RuntimeClr4: // .NET Framework CLR4
                    {
                        string name; string token; Version version;
                        var success = TryLoad(assemblyPath, out name, out token, out version);
                        if (success)
                        {
                            info = new FdiAssemblyInfo(name, token, version, true);
                        }
                        else
                        {
                            info = FdiAssemblyInfo.Empty;
                        }
                    }
                    break;

                default:
                    info = FdiAssemblyInfo.Empty;
                    break;
            }
            return info;
        }

        /// <summary>
        /// Reads the assembly name from the file's manifest, with the outs first set to an empty
        /// name, an empty token and a null version; any exception, such as a missing file or one
        /// that is not a .NET assembly, makes it return false.
        /// </summary>
        static bool TryLoad(string assemblyPath, out string name, out string tokenHexString, out Version version)
        {
            name = "";
            tokenHexString = "";
            version = null;
            try
            {
                var asmblyName = AssemblyName.GetAssemblyName(assemblyPath);

                var token = asmblyName.GetPublicKeyToken();
                var tokenXchar = new StringBuilder(token.Length * 2);
                foreach (var x in token)
                {
                    // Each token byte becomes two lowercase hex digits, so byte 0x0A gives "0a"
                    // and an eight-byte token gives a sixteen-character string; an empty token
                    // gives an empty string.
                    tokenXchar.AppendFormat("{0:x2}", x);
                }
                tokenHexString = tokenXchar.ToString();
                name = asmblyName.Name;
                version = asmblyName.Version;
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
