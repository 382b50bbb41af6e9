/*
 * Stored UIP with its assembly, style, version, restriction flag and date, GUID, runtime and
 * owning package, which in turn lists its UIPs.
 */
using System;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class UipObject
	{
		public long Id { get; set; }
		public bool IsRestricted { get; set; }
		public UipStyle Style { get; set; }
		public AssemblyObject Assembly { get; set; }
		public Version Version { get; set; }
		public DateTime RestrictedValue { get; set; }
		public string UipGuid { get; set; }
		public Version FdiTechVersion { get; set; }
		public string Information { get; set; }
		public RuntimeObject Runtime { get; set; }
		public PackageObject Package { get; set; }
	}
}
