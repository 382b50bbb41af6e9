/*
 * Maps the three HART protocol ids (basic, FSK, wireless) to the indexes 0, 1 and 2, and throws
 * ArgumentOutOfRangeException for any other id.
 */
using System;
using Fdt.Hart;

namespace ZenbeFen.DtmAdapter.ProtocolHart
{
	internal static class ProtocolHartExtension
	{
		public static int ToIndex(this Guid protocolId)
		{
			if(protocolId == HartBasicInfo.ProtocolId)
			{
				return 0;
			}
			if(protocolId == HartFskInfo.ProtocolId)
			{
				return 1;
			}
			if(protocolId == HartWirelessInfo.ProtocolId)
			{
				return 2;
			}
			throw new ArgumentOutOfRangeException(string.Format("Protocol '{0}' not supported", protocolId));
		}
	}
}
