/*
 * Results carry an exit code fixed at construction; subclasses supply the printed text through
 * ToString.
 */
namespace ZenbeFen.iDtm.Commands
{
	public abstract class CommandOutput
	{
		protected CommandOutput(ExitCode exitCode)
		{
			ExitCode = exitCode;
		}
		
		#region Output abstraction

		public ExitCode ExitCode { get; }

		public override string ToString()
		{
			// Throws, so each concrete output must override ToString.
			throw new System.InvalidOperationException("Please override the ToString method in derived class.");
		}

		#endregion
	}

	public class SummaryCommandOutput : CommandOutput
	{
		public SummaryCommandOutput(string summary) : base(ExitCode.Success)
		{
			Summary = summary;
		}

		public string Summary { get; }

		public override string ToString()
		{
			return Summary;
		}
	}
}
