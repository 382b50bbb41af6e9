/*
 * Read-only details of one UIP entry in a package catalog: assembly path, system label, style and
 * restriction flag, fixed at construction.
 */
using ZenbeFen.FdiDtm.Common;


namespace ZenbeFen.DtmManager.Interfaces.DataObjects.PackageCatalog
{
	public sealed class PackageUipInfo
	{
		public PackageUipInfo(string assemblyPath, string systemLabel, UipStyle style, bool isRestricted)
		{
			SystemLabel = systemLabel;
			Style = style;
			AssemblyPath = assemblyPath;
			IsRestricted = isRestricted;
		}

		public string AssemblyPath { get; private set; }
		public string SystemLabel { get; private set; }
		public UipStyle Style { get; private set; }
		public bool IsRestricted { get; private set; }
	}
}
