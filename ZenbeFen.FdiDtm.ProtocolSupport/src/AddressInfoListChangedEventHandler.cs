/*
 * Event signature that passes a list of network address information entries.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using System.Collections.Generic;
    using Fdt.Dtm.Network;

    public delegate void AddressInfoListChangedEventHandler(List<AddressInfo> addressInfoList);
}
