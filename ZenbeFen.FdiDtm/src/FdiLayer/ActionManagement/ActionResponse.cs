/*
 * Carries the outcome of one action as a serializable data contract: the uid it answers, an error
 * text, a flag derived from that text, and an optional built-in dialog abort error.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  public class ActionResponse
  {
    [DataMember( IsRequired = true )]
    public String Uid { get; private set; }

    [DataMember( IsRequired = true )]
    public Boolean HasError { get; private set; }

    [DataMember( IsRequired = true )]
    public String Error { get; private set; }

    [DataMember( IsRequired = true )]
    public BuiltInDialogAbortedError BuiltInDialogAbortedError { get; private set; }

    public ActionResponse( String uid, String error = "", BuiltInDialogAbortedError builtInError = null )
    {
      Uid = uid;
      Error = error;
      // HasError depends only on the error text: "" or null gives false, any other text gives
      // true. It ignores builtInError, so a response with a dialog error and an empty text still
      // reports false.
      HasError = !String.IsNullOrEmpty( Error );
      BuiltInDialogAbortedError = builtInError;
    }
  }
}
