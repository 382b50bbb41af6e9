/*
 * Pairs a JSON result with an exit code and prints it as indented JSON.
 */
using Newtonsoft.Json;

using ZenbeFen.iDtm.JsonTypes;


namespace ZenbeFen.iDtm.Commands
{
	public sealed class JsonCommandOutput : CommandOutput
	{
		#region Private fields

		private readonly JsonResult _JsonResult;

		#endregion

		#region Constructors

		public JsonCommandOutput(JsonResult result, ExitCode exitCode) : base(exitCode)
		{
			_JsonResult = result;
		}

		#endregion

		#region CommandOutput abstraction

		/// <summary>
		/// Serializes on every call, so changes made to the result object after construction show
		/// up in the output.
		/// </summary>
		public override string ToString()
		{
			// Print result as JSON
			string formattedResult = JsonConvert.SerializeObject(_JsonResult, Formatting.Indented);
			return formattedResult;
		}

		#endregion
	}
}
