/*
 * Builds an FdiAssemblyInfo for a UIP start file according to its runtime id. For the HTML runtime
 * the path itself becomes the name, with fixed version data. For the CLR4 runtime the file is
 * loaded as an assembly to read its simple name, public key token and version. Any other runtime,
 * or a failed load, yields the shared Empty instance, whose CouldBeUsed is false and whose version
 * fields are null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace ZenbeFen.iDtm.PackageManagement
{
    public static class AssemblyInfoRetriever
    {
        public class FdiAssemblyInfo
        {
            /// <summary>
            /// Shared result for unknown runtimes and failed loads; because couldBeUsed is false,
            /// its null version is never read.
            /// </summary>
            public readonly static FdiAssemblyInfo Empty = new FdiAssemblyInfo(null, null, null, false);

            public readonly string Name;
            public readonly string TokenHexString;
            public readonly string Version;
            public readonly string MajorVersion;
            /// <summary>
            /// true declares that the dtm-host could load and use the assembly
            /// E.g. the deviceType.uip could be unsigned but not every dtm-host can use an unsigned uip.

            /// </summary>
            public readonly bool CouldBeUsed;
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

            /// <summary>
            /// Used for the HTML runtime: no assembly is inspected, so the token is empty, the
            /// version is fixed at 1.0.0 with major 1, and the result is always usable.
            /// </summary>
            public FdiAssemblyInfo(string name)
            {
                Name = name;
                TokenHexString = "";
                Version = "1.0.0";
                MajorVersion = "1";
                CouldBeUsed = true;
            }
        }
        public static FdiAssemblyInfo GetInfo(string assemblyPath, string runtime)
        {
            FdiAssemblyInfo info = null;
            switch (runtime)
            {
                case PackageUipInfo.RuntimeHtml1:
                    info = new FdiAssemblyInfo(assemblyPath);
                    break;

                case PackageUipInfo.RuntimeClr4:
                    var isLoaded = TryLoad(assemblyPath, out string simpleName, out string tokenHexString, out Version version);
                    if (isLoaded)
                    {
                        info = new FdiAssemblyInfo(simpleName, tokenHexString, version, true);
                    }
                    else
                    {
                        info = FdiAssemblyInfo.Empty;
                    }
                    break;

                default:
                    info = FdiAssemblyInfo.Empty;
                    break;
            }
            return info;
        }

        static bool TryLoad(string assemblyPath, out string name, out string tokenHexString, out Version version)
        {
            name = "";
            tokenHexString = "";
            version = null;
            try
            {
                // The file is read into a byte array and loaded from memory; any exception here or
                // below, such as a missing file or a non-assembly, returns false with the out
                // values left at their defaults.
                Assembly newAssembly = Assembly.Load(File.ReadAllBytes(assemblyPath));
                AssemblyName assemblyName = newAssembly.GetName();

                byte[] token = assemblyName.GetPublicKeyToken();
                // Each token byte becomes two lowercase hex digits, e.g. bytes 0xB7, 0x7A give
                // "b77a".
                var sb = new StringBuilder(token.Length * 2);
                foreach (byte b in token)
                {
                    sb.AppendFormat("{0:x2}", b);
                }
                tokenHexString = sb.ToString();

                name = assemblyName.Name;
                version = assemblyName.Version;

            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
