using System;
using System.Diagnostics;
using System.Threading;

namespace ZenbeFen.DtmManager.Environment.CommonExtensions
{
	public static class DelegateExtensions
	{
		/// <summary>
		/// Wait until function returns true.
		/// </summary>
		/// <param name="task">Function to be executed.</param>
		/// <param name="timeout">Timeout for the validation.</param>
		/// <param name="pause">Pause time between the validation.</param>
		public static bool WaitUntil( this Func<bool> task, TimeSpan timeout, TimeSpan pause )
		{
			var stopwatch = Stopwatch.StartNew();
			// The task runs at least once even with a zero timeout, and the pause comes after each
			// failed check.
			do
			{
				if ( task() )
					return true;

				Thread.Sleep( (int)pause.TotalMilliseconds );
			} while ( stopwatch.Elapsed < timeout );

			return false;
		}
	}
}
