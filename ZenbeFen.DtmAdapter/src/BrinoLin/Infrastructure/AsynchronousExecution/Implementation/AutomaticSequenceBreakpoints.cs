/*
 * Decides whether a running sequence should stop at its next break check. The decision uses two
 * sources: a per-sequence counter stored on each SequenceContext and a flag that applies to every
 * sequence. The Activate and Deactivate overloads set these values, and each one asserts debug
 * mode first. ProcessAtomaticBreak reads them and uses up the counter. The context table is passed
 * in by the owner and shared with it.
 */
using System.Collections;
using System.ComponentModel;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AppDomains;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin;
using System.Diagnostics.CodeAnalysis;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	internal sealed class AutomaticSequenceBreakpoints
	{
		/// <summary>
		/// When set, every sequence without a positive counter of its own still breaks.
		/// </summary>
		private bool _ActivateAllBreakpoints = false;
		/// <summary>
		/// The owner's table of execution contexts. Only Deactivate() reads it, to clear every
		/// counter.
		/// </summary>
		private	Hashtable _ExecutionContexts = null;

		//Automatic sequence logging is by default DISABLED until the DTM GUI sends a message to the Diagnosis that automatic logging shell start.
		private bool		_IsDebugMode = false;

		public AutomaticSequenceBreakpoints (Hashtable executionContexts)
		{
			_ExecutionContexts = executionContexts;
			_IsDebugMode = false;
		}	// ctor


		/// <summary>
		/// A positive counter wins. It breaks and is decremented, except int.MaxValue, which means
		/// unlimited and is never reduced. With a counter of 2, the first two calls break and the
		/// third falls back to the global flag.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public bool ProcessAtomaticBreak (SequenceContext context)
		{
			//	returns	-	true if execution should stop at this point.
			bool		breakInfo = false;
			if (context.BreakpointsCounter > 0)
			{
				if (context.BreakpointsCounter != int.MaxValue)
				{
					context.BreakpointsCounter--;
				}
				breakInfo = true;
			}
			else
				if (_ActivateAllBreakpoints == true)
				{
					breakInfo = true;
				}
			return breakInfo;
		}	//	ProcessAtomaticBreak()


		public void Activate (int sequenceRequestId, int numberOfBreaks)
		{
			DbC.Assert (this, this._IsDebugMode, "Automatic breakpoints functionality is available only in debug mode");
			// Looks up the context by request identifier and sets how many future break checks
			// will stop.
			SequenceContext		context = CoRoutine.GetSequenceContext (sequenceRequestId);
			context.BreakpointsCounter = numberOfBreaks;
		}	// Active () 


		public void Activate (int sequenceRequestId)
		{
			DbC.Assert (this, this._IsDebugMode, "Automatic breakpoints functionality is available only in debug mode");
			SequenceContext		context = CoRoutine.GetSequenceContext (sequenceRequestId);
			// int.MaxValue works as a sentinel that ProcessAtomaticBreak never decrements, so this
			// sequence breaks at every check.
			context.BreakpointsCounter = int.MaxValue;
		}	// Active () 


		public void Activate ()
		{
			DbC.Assert (this, this._IsDebugMode, "Automatic breakpoints functionality is available only in debug mode");
			_ActivateAllBreakpoints = true;
			return;
		}	// Activate()


		public void Deactivate (int sequenceRequestId)
		{
			DbC.Assert (this, this._IsDebugMode, "Automatic breakpoints functionality is available only in debug mode");
			SequenceContext		context = CoRoutine.GetSequenceContext (sequenceRequestId);
			context.BreakpointsCounter = 0;
		}	// Deactivate () 


		public void Deactivate ()
		{
			DbC.Assert (this, this._IsDebugMode, "Automatic breakpoints functionality is available only in debug mode");
			_ActivateAllBreakpoints = false;

			// Enumerates a copy because the shared table may change while the loop runs. A
			// Hashtable enumerator fails if its table is modified during enumeration.
			foreach (DictionaryEntry contextEntry in (Hashtable)_ExecutionContexts.Clone())
			{
				SequenceContext context = (contextEntry.Value as SequenceContext);
				context.BreakpointsCounter = 0;
			}
			return;
		}	// Deactivate()
	}	// class AutomaticSequenceBreakpoints
}
