/*
 * Event signature that passes the active protocols as a list of bus categories.
 */
namespace ZenbeFen.FdiDtm.ProtocolSupport
{
    using Fdt;

    public delegate void ActiveProtocolsChangedEventHandler(FdtList<BusCategory> activeProtocols);
}
