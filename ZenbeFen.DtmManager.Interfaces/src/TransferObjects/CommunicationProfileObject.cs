/*
 * One communication profile: its id, name, profile enum value and the protocol it belongs to.
 */
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
	public class CommunicationProfileObject
	{
		public long Id { get; set; }
		public string CommunicationProfileName { get; set; }
		public CommunicationProfile CommunicationProfileType { get; set; }
		public ProtocolObject Protocol { get; set; }
	}
}
