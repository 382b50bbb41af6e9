namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host
{
    using Jigfdt.Fdt100;
    using ZenbeFen.InterpreterDtm.UserInterface.Interop;

    /// <summary>
    /// The calls a frame makes on an FDT 1.2 DTM, taken as one service: the host that the adapter forwards them to, and
    /// the events object the communication channel answers to.
    /// </summary>
    internal interface IDtmCalls : IDtm,
                                   IDtm2,
                                   IDtmInformation,
                                   IDtmInformation2,
                                   IDtmParameter,
                                   IDtmOnlineParameter,
                                   IDtmDocumentation,
                                   IDtmActiveXInformation,
                                   IFdtEvents,
                                   IFdtCommunicationEvents,
                                   IDtmChannel,
                                   IGuiMessageConnectorProvider
    {
    }
}
