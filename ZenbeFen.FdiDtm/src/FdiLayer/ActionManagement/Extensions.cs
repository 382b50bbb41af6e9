/*
 * Formats action responses and builtin arguments as one-line strings for log output; a null
 * argument gives an empty string instead of throwing.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement
{
  public static class Extensions
  {

    #region Логгирование данных

    public static string LogValue(this ActionResponse actionResponse)
    {
      string result = string.Empty;

      if (actionResponse != null)
      {
        // Each field is formatted through its ToString, so Error shows whatever its type prints.
        result = string.Format("[ActionResponse]: Uid={0}; HasError={1}; Error={2}",
          actionResponse.Uid, actionResponse.HasError, actionResponse.Error);
      }

      return result;
    }

    public static string LogValue(this BuiltinArgs builtinArgs)
    {
      string result = string.Empty;

      if (builtinArgs != null)
      {
        result = string.Format("[BuiltinArgs]: TransactionId={0}; Request={1}; InvokeActionId={2}",
          builtinArgs.TransactionId, builtinArgs.Request, builtinArgs.InvokeActionId);
      }

      return result;
    }
    #endregion // Логгирование данных
  }
}
