using System.Threading;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	///	Diag-thread container and pool class
	internal class SequenceDiagnosticThreadPool
	{
		/// <summary>
		/// Always creates a new thread; nothing is pooled or reused.
		/// </summary>
		public static Thread GetThread (ThreadStart fn)
		{
			return new Thread (fn);
		}	// GetThread

		/// <summary>
		/// Has no effect; threads are not tracked.
		/// </summary>
		public static void ThreadFinished (Thread t)
		{
		}	// ThreadFinished
	} // class SequenceDiagnosticThreadPool
}
