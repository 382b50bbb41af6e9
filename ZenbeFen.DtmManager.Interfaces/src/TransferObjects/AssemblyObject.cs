/*
 * Record of one assembly with its id, file path and name.
 */
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class AssemblyObject
	{
		public long Id { get; set; }
		public string AssemblyFilePath { get; set; }
		public string AssemblyName { get; set; }
	}
}
