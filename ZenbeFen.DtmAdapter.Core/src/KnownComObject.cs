/*
 * Constants identifying COM registrations by ProgId and ClassId for the adapter, the interpreter
 * DTM and their user interfaces, plus the interpreter's assembly and class names and a type
 * library id. Every ProgId carries a four-part version suffix except FullDtm's, which has none.
 */
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Frame;
using Microsoft.Win32;

namespace ZenbeFen.DtmAdapter.Core
{
	public static class KnownComObject
	{
		public static class DtmAdapter
		{
			/// <summary>
			/// The const values are copied into calling assemblies at compile time, so changing one
			/// requires recompiling callers.
			/// </summary>
			public const string ProgId = "iDTM.FDICORE.1.8.101.0";

			public const string ClassId = "5D4FB0AC-B3DC-432B-A210-249B67308E08";

			public static class UserInterface
			{
				public const string ProgId = "iDTM.FDIUICORE.1.8.101.0";
				public const string ClassId = "EAB52145-7B24-4FFB-BEED-40B6E1057007";
			}
		}

		public static class InterpreterDtm
		{
			public const string ProgId = "iDTM.FDI.1.8.101.0";
			public const string ClassId = "9B9110DE-8372-490F-80F8-496FF2C5ED5D";

			/// <summary>
			/// AssemblyName and ClassName are static readonly rather than const, so callers read
			/// them at run time.
			/// </summary>
			public static readonly string AssemblyName = "ZenbeFen.InterpreterDtm.dll";
			public static readonly string ClassName = "ZenbeFen.InterpreterDtm.Dtm";

			public static class UserInterface
			{
				public const string ProgId = "iDTM.FDIUI.1.8.101.0";
				public const string ClassId = "99DF3531-1EEB-4A80-BBA3-AF24605A54F3";
				public const string TypeLib = "3451A47D-8974-4A56-8E9F-8F515EDF16F2";
			}
		}

		public static class FullDtm
		{
			public const string ProgId = "iDTM.FDI";
		}
	}
}
