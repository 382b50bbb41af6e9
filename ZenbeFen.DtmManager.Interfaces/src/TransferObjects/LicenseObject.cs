/*
 * Imported license version with when it was published and when imported.
 */
using System;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class LicenseObject
	{
		public long Version { get; set; }
		public DateTime Published { get; set; }
		public DateTime Imported { get; set; }
	}
}
