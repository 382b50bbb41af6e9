/*
 * Turns a log level and an IDtmError into a numeric errorId, a level name and text.
 */
namespace ZenbeFen.iDtm.JsonTypes
{
    public class LogMessage
    {
        public int errorId;
        public string level;
        public string text;

        public LogMessage() { }
        public LogMessage(LogLevel logLevel, IDtmError iDtmAppError, params object[] additionalTextArgs)
        {
            // A null error falls back to IDtmError.Undefined, but only for errorId.
            IDtmError error = iDtmAppError != null ? iDtmAppError : IDtmError.Undefined;
            errorId = (int)error.Id;
            level = logLevel.ToString();
            // With no error or no description, text is the first argument's string, or null.
            // Otherwise the description is used as a format string, so "{0} failed" with "x" gives
            // "x failed".
            if (iDtmAppError == null || iDtmAppError.description == null)
                text = additionalTextArgs != null && additionalTextArgs.Length > 0 ? additionalTextArgs[0].ToString() : null;
            else
                text = additionalTextArgs == null || additionalTextArgs.Length == 0 ? iDtmAppError.description :
                    string.Format(iDtmAppError.description, additionalTextArgs);
        }

    }
}
