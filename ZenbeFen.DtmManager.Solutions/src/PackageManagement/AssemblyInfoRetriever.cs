/*
 * Resolves identity details for a package's runtime assembly, choosing the method by the runtime
 * string. For "FdiHtml1" the path itself becomes the name with a fixed version of 1.0.0. For ".NET
 * Framework CLR4" the file is loaded to read its name, version and public key token. Every other
 * runtime, and any load failure, yields the shared Empty instance, whose CouldBeUsed is false.
 */
namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
	using System;
	using System.Reflection;
	using System.Text;
	using System.IO;

	public static class AssemblyInfoRetriever
	{
		public static FdiAssemblyInfo GetInfo(string assemblyPath, string runtime)
		{
			FdiAssemblyInfo result = null;
			// Runtime names are matched exactly and case-sensitively, so "fdihtml1" falls to the
			// default branch.
			switch (runtime)
			{
				case "FdiHtml1":
					result = new FdiAssemblyInfo(assemblyPath);
					break;
				case ".NET Framework CLR4":
					string name;
					string tokenHexString;
					Version version;
					if (TryLoad(assemblyPath, out name, out tokenHexString, out version))
					{
						result = new FdiAssemblyInfo(name, tokenHexString, version, true);
					}
					else
					{
						result = FdiAssemblyInfo.Empty;
					}
					break;
				default:
					result = FdiAssemblyInfo.Empty;
					break;
			}

			return result;
		}

		private static bool TryLoad(string assemblyPath, out string name, out string tokenHexString, out Version version)
		{
			name = "";
			tokenHexString = "";
			version = null;
			try
			{
				// The file is read into a byte array and the assembly is loaded from those bytes,
				// so any read, load or format error lands in the catch below.
				AssemblyName assumblyName = Assembly.Load(File.ReadAllBytes(assemblyPath)).GetName();

				byte[] token = assumblyName.GetPublicKeyToken();

				// Each token byte becomes two lowercase hex digits, so bytes 0xB7 0x7A give
				// "b77a".
				var builder = new StringBuilder(token.Length * 2);
				foreach (var b in token)
				{
					builder.AppendFormat("{0:x2}", b);
				}
				tokenHexString = builder.ToString();
				name = assumblyName.Name;
				version = assumblyName.Version;
			}
			catch
			{
				return false;
			}

			return true;
		}

		public class FdiAssemblyInfo
		{
			public static readonly FdiAssemblyInfo Empty = new FdiAssemblyInfo(null, null, null, false);

			public readonly string Name;

			public readonly string TokenHexString;

			public readonly string Version;

			public readonly string MajorVersion;

			public readonly bool CouldBeUsed;

			/// <summary>
			/// When couldBeUsed is true, version must be non-null because its ToString and Major
			/// are read; otherwise both version strings stay null.
			/// </summary>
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
				this.Name = name;
				this.TokenHexString = "";
				this.Version = "1.0.0";
				this.MajorVersion = "1";
				this.CouldBeUsed = true;
			}
		}
	}
}
