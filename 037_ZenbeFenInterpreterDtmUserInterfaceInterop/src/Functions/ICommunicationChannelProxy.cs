using System.Runtime.InteropServices;

namespace ZenbeFen.InterpreterDtm.UserInterface.Interop.Functions;

/// <summary>Marks the object through which a DTM's communication with the frame's channel passes.</summary>
[ComVisible(true)]
public interface ICommunicationChannelProxy
{
}
