using System.Runtime.InteropServices;

namespace ZenbeFen.InterpreterDtm.UserInterface.Interop.Functions;

/// <summary>
/// The FDT 2 communication channel that stands for the FDT 1.2 frame's channel: the DTM adapter hands it to the FDT 2 DTM
/// as its parent's channel.
/// </summary>
[ComVisible(true)]
public interface ICommunicationChannelProxy : Fdt.Communication.ICommunicationChannel
{
}
