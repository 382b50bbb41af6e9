/*
 * Event arguments that carry a built-in request string together with the invoke-action id and the
 * transaction id it belongs to, in a serializable form.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  public class BuiltinArgs : EventArgs
  {
    [DataMember( IsRequired = true )]
    public Guid InvokeActionId { get; private set; }

    [DataMember( IsRequired = true )]
    public Guid TransactionId { get; private set; }

    [DataMember( IsRequired = true )]
    public String Request { get; private set; }

    /// <summary>
    /// Both ids are Guid values, so swapping invokeActionId and transactionid at a call site still
    /// compiles. Check the argument order when changing callers.
    /// </summary>
    public BuiltinArgs( Guid invokeActionId, Guid transactionid, String request )
    {
      TransactionId = transactionid;
      Request = request;
      InvokeActionId = invokeActionId;
    }
  }
}
