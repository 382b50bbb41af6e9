/*
 * Defines the exceptions raised for malformed web requests. Each subclass builds a message from
 * the request details and passes a fixed FDI status, HTTP 400 and the offending JSON to the base
 * class. The base class appends a header line and that JSON to the message, so the caught message
 * always shows which request part failed.
 */
using Fdi.DeviceAccess;

using Newtonsoft.Json.Linq;

using System;


namespace Fdi.Ui.Web.Backend
{
	/// <summary>
	/// Base for request errors, carrying both an FDI status and an HTTP status. errorJsonObject is
	/// null when the argument is absent; the message then shows an empty line for it.
	/// </summary>
	internal abstract class FdiWebExceptionBase : Exception
	{
		/// <summary>
		/// The final message is the given text, a newline, the header line, the JSON text and a
		/// trailing newline; innerException is passed through unchanged and stays null when
		/// omitted.
		/// </summary>
		public FdiWebExceptionBase(StatusCode statusCode, int httpStatusCode, string message, JToken errorJsonObject, Exception innerException = null)
		   : base(message + Environment.NewLine +
			  $"See on next line the json object that caused the error:{Environment.NewLine}{errorJsonObject?.ToString()}{Environment.NewLine}", innerException)
		{
			StatusCode = statusCode;
			HttpStatusCode = httpStatusCode;
		}

		public StatusCode StatusCode { get; }
		public int HttpStatusCode { get; }
	}

	/// <summary>
	/// Reports StatusCode.Bad with HTTP 400; the numeric data type is shown in decimal, e.g. 42
	/// gives "The specified '42' data type is unknown."
	/// </summary>
	internal class FdiWebRequestUnknownDataTypeException : FdiWebExceptionBase
	{
		public FdiWebRequestUnknownDataTypeException(int dataTypeValue, JToken errorJsonObject)
			: base(StatusCode.Bad, 400, FormattedMessage(dataTypeValue.ToString()), errorJsonObject)
		{ }

		private static string FormattedMessage(string dataTyepValue)
		{
			return $"Invalid web request. The specified '{dataTyepValue}' data type is unknown.";
		}
	}

	/// <summary>
	/// Reports StatusCode.Bad with HTTP 400 and puts the missing argument name in quotes in the
	/// message.
	/// </summary>
	internal class FdiWebRequestMissingArgumentException : FdiWebExceptionBase
	{
		public FdiWebRequestMissingArgumentException(string argumentName, JToken errorJsonObject)
			: base(StatusCode.Bad, 400, FormattedMessage(argumentName), errorJsonObject)
		{ }

		private static string FormattedMessage(string argumentName)
		{
			return $"Invalid web request. The '{argumentName}' argument was not specified.";
		}
	}

	/// <summary>
	/// Uses BadInvalidArgument rather than Bad and keeps the conversion failure as the inner
	/// exception; e.g. value "abc", type 7 and path "X" give "...value 'abc' does not match to the
	/// given data type '7' within node path 'X'."
	/// </summary>
	internal class FdiWebRequestTypeMissmatchException : FdiWebExceptionBase
	{
		public FdiWebRequestTypeMissmatchException(string value, int dataType, string nodePath, JToken errorJsonObject, Exception ex)
			: base(StatusCode.BadInvalidArgument, 400, FormattedMessage(value, dataType.ToString(), nodePath), errorJsonObject, ex)
		{ }

		private static string FormattedMessage(string value, string dataType, string nodePath)
		{
			return $"Invalid web request. The value '{value}' does not match to the given data type '{dataType}' within node path '{nodePath}'.";
		}
	}
}
