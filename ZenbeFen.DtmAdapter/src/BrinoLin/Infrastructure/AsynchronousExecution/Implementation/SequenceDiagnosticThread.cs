/*
 * Runs a sequence's diagnostic function on its own background thread, stepped one handoff at a
 * time by the caller. Start and GotoNextYield each wake the thread and then block on
 * _waitSettledEvent. That event is set only by DiagThreadReady, which the diagnostic function must
 * call each time it settles, or the caller waits without a timeout. Between handoffs the function
 * can wait on the event returned by GetWaitEvent. Close sets GoOn to false, wakes the thread and
 * joins it. A static flag, read from the registry when the type is initialised, controls whether
 * these threads are enabled. LateStartDiagThreads can turn it on later.
 */
using System;
using System.Threading;
using System.ComponentModel;
using Microsoft.Win32;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AppDomains;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	///	Single diag-thread wrapper class
	internal sealed class SequenceDiagnosticThread
	{
		/// <summary>
		/// Read once, from the registry, when the type is initialised. Afterwards only
		/// LateStartDiagThreads changes it.
		/// </summary>
		static bool	_areDiagThreadsEnabled = GetDiagThreadsEnabled();

		/// <summary>
		/// Storage for local values, kept here for callers through TempLocals. This class does not
		/// read it.
		/// </summary>
		private object[]		_tempLocals;
		/// <summary>
		/// True only while the caller is inside Start, GotoNextYield or Close. It is volatile
		/// because the diagnostic thread reads it through IsDiagThreadContext.
		/// </summary>
		private volatile bool	_threadAction = false;
		private	Thread			_DiagnosticThread = null;
		/// <summary>
		/// Once set by Close, GoOn returns false.
		/// </summary>
		private	bool			_closeCalled = false;
		private	SequenceFunction		_DiagnosticFunction = null;
		private SequenceContext			_Context = null;




		public static bool AreDiagThreadsEnabled
		{
			get
			{
				return _areDiagThreadsEnabled;
			}
		} // AreDiagThreadsEnabled()


		public object[] TempLocals
		{
			get
			{
				return _tempLocals;
			}
			set
			{
				_tempLocals = value;
			}
		}	//	TempLocals


		public bool IsDiagThreadContext
		{
			get
			{
				return _threadAction;
			}
		}	//	IsDiagThreadContext()


		public bool GoOn
		{
			get
			{
				return !_closeCalled;
			}	//	get
		}	//	GoOn()


		/// <summary>
		/// Signalled by the caller to let the diagnostic thread go on. AutoResetEvent releases one
		/// waiter per Set.
		/// </summary>
		private AutoResetEvent _waitEvent = new AutoResetEvent(false);
		/// <summary>
		/// Signalled by the diagnostic thread through DiagThreadReady to release the caller that is
		/// blocked in Start or GotoNextYield.
		/// </summary>
		private AutoResetEvent _waitSettledEvent = new AutoResetEvent(false);


		//	Called for a SequenceContext in order to run its diagnostic function
		//	on a separate background thread.
		public SequenceDiagnosticThread (string name, SequenceFunction diagFunction, SequenceContext context)
		{
			DbC.RequireParameterNotNull (this, diagFunction);
			DbC.RequireParameterNotNull (this, context);
			DbC.RequireParameterNotNull (this, name);
			// An empty name is rejected, so the thread name always has a suffix after the
			// identifier.
			DbC.Assert (this, (name != string.Empty), "Diagnostic thread name cannot be empty");

			_DiagnosticThread = new Thread(new ThreadStart(this.Run));
			// As a background thread, it does not keep the process alive at exit.
			_DiagnosticThread.IsBackground=true;
			// For a context with request identifier 42 and the name "Diag", the thread is named
			// "42: Diag".
			_DiagnosticThread.Name = context.RequestIdentifier.ToString() + ": " + name;

			_Context = context;
			_DiagnosticFunction = diagFunction;
		}	//	ctor()


		private void Run ()
		{
			// The thread ends when the diagnostic function returns.
			_DiagnosticFunction (this._Context);
		}	//	Run()

		private static bool GetDiagThreadsEnabled ()
		{
			bool		result = true;
			// Threads stay enabled unless the value RuntimeDeactivateDiagnosticThreads equals
			// "TRUE" after trimming and upper-casing. Any exception, such as a missing value or no
			// read access, is swallowed and leaves them enabled.
			try
			{
				RegistryKey		key;
				key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZenbeFen\CoRoutineCompiler");
				if ( (key!=null) && ((string)key.GetValue("RuntimeDeactivateDiagnosticThreads")).Trim().ToUpper() == "TRUE")
				{
					result = false;
				}
			}
			catch {}
			return result;
		}	//	GetDiagThreadsEnabled()


		public void Start ()
		{
			_threadAction = true;
			// Both flag changes wrap the wait, so IsDiagThreadContext reads true for the whole
			// handoff. The wait passes uint.MaxValue as its timeout.
			_DiagnosticThread.Start();
			// synchronization: wait until thread finished its initial action (either start method or wait event)
			Win32Threading.WaitForSingleObject (_waitSettledEvent.Handle, uint.MaxValue);
			_threadAction = false;
		}	//	Start()


		public void GotoNextYield ()
		{
			_threadAction = true;
			// Releases the diagnostic thread for one step, then blocks until it calls
			// DiagThreadReady again.
			_waitEvent.Set(); 
			Win32Threading.WaitForSingleObject (_waitSettledEvent.Handle, uint.MaxValue);
			_threadAction = false;
			return;
		}	//	GotoNextYield()


		//-	method	: DiagThreadReady ()
		//-	purpose	: function to synchronize diag thread start-up.
		public void DiagThreadReady ()
		{
			_waitSettledEvent.Set();
		}	//	DiagThreadReady ()


		[EditorBrowsable (EditorBrowsableState.Never)]
		public AutoResetEvent GetWaitEvent ()
		{
			return _waitEvent;
		}	//	GetWaitEvent()


		/// <summary>
		/// Must not be called twice. The second call would read the thread reference after it was
		/// set to null.
		/// </summary>
		public void Close ()
		{
			_closeCalled = true;
			_threadAction = true;
			// diag thread may be waiting for signal or shut down in between
			if (_DiagnosticThread.IsAlive)
			{
				// Wakes the thread in case it is blocked on the wait event, so Join can return
				// once the function sees GoOn as false and exits.
				_waitEvent.Set();
				_DiagnosticThread.Join();
			}
			_threadAction = false;
			// After this point, GetWaitEvent returns null and the instance cannot be restarted.
			_waitEvent.Close();
			_waitEvent = null;
			_DiagnosticThread = null;
		}	//	Close()


		/// <summary>
		/// Asserts that threads are still disabled. It then gives each context that has context
		/// information but no diagnostic thread a new one, running that context's own sequence
		/// function and named after context.ToString(). Each thread is started, which waits for its
		/// first DiagThreadReady, before the global flag is turned on.
		/// </summary>
		public static void LateStartDiagThreads (SequenceContext[] contexts)
		{
			DbC.Assert ((object)typeof (SequenceDiagnosticThread), ! AreDiagThreadsEnabled, "DiagThreads are already enabled!");

			foreach (SequenceContext context in contexts)
			{
				if ((context.ContextInformation!=null) && (context.ContextInformation.DiagnosticThread==null))
				{
					context.ContextInformation.DiagnosticThread = new SequenceDiagnosticThread ("" + context, context.ContextInformation.SequenceFunction, context);
					context.ContextInformation.DiagnosticThread.Start ();
				}
			}
			_areDiagThreadsEnabled = true;
		}	//	LateStartDiagThreads()
	}	//	Class SequenceDiagnosticThread
}
