/*
 * Subclasses supply the ProgramParameter holding their parsed options and implement Execute, which
 * returns a CommandOutput carrying an exit code.
 */
using System.Diagnostics;

namespace ZenbeFen.iDtm.Commands
{
	public abstract class Command
	{
		#region Command abstraction

		public abstract ZenbeFen.iDtm.CLI.ProgramParameter CommandParameter { get; }

		public abstract CommandOutput Execute();

		#endregion

		#region Internal maintenance

		protected Stopwatch CommandTime { get; set; }

		#endregion
	}
}
