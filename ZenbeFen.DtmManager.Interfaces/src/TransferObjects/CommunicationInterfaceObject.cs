/*
 * One communication interface with its id, version and the communication profiles it holds.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class CommunicationInterfaceObject
	{
		public long Id { get; set; }
		public ICollection<CommunicationProfileObject> Profiles { get; set; }
		public Version Version { get; set; }
	}
}
