using System.Collections;
using System.Threading;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	/// <summary>
	/// Help class used by wait all and wait any functions in CoRoutine.
	/// This class are used for sending events to sleeping sequences.
	/// </summary>
	internal sealed class SequenceSynchronization : System.IDisposable
	{
		#region Constructor

		internal SequenceSynchronization()
		{
			_SyncEvent               = new ManualResetEvent(false);
			_WaitingSequencesCounter = 0;
			_IsWaitStarted           = false;
			_Contexts                = null;
			_DomainName              = String.Empty;
			_Contexts                = new ArrayList();
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Dispose this synchronization helper class.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose this synchronization helper class.
		/// </summary>
		/// <param name="disposing">Indication if this method is called by Dispose.</param>
		private void Dispose(Boolean disposing)
		{
			// Dispose of all owned, unmanaged, managed and native, resources.
			if (disposing && !_Disposed)
			{
				if (_IsOnSequenceContextRegisteredEventUsed)
				{
					CoRoutine.OnSequenceContextRegistered -= new CoRoutine.RegisterContextEventHandler(this.CoRoutine_OnSequenceContextRegistered);
					_IsOnSequenceContextRegisteredEventUsed = false;
				}

				// Clean contexts				
				foreach (SequenceContext context in _Contexts)
				{
					context.OnExecutionFinished -= new SequenceContext.OnExecutionFinishedEventHandler(this.context_OnExecutionFinished);
					if (!context.IsDisposed())
					{
						context.ExecutionResult.UnhandledExceptions.OnUnhandledException -= new SequenceExceptionsHandler.UnhandledExceptionEventHandler(this.UnhandledExceptions_OnUnhandledException);
					}
				}

				// Close event handle
				_SyncEvent.Close();

				_SyncEvent = null;
				_Contexts  = null;
			}

			_Disposed = true;
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Subscribes to completion of each context and counts only those not yet disposed, so
		/// EndWait blocks until that many finish events arrive.
		/// </summary>
		internal void BeginWait(SequenceContext[] contexts)
		{
			DbC.RequireParameterNotNull(this, contexts);
			
			_Contexts.AddRange(contexts);

			lock(this)
			{
				// An empty array only marks the wait as started; EndWait then returns without
				// blocking unless a sequence registered meanwhile raised the counter.
				if (contexts.Length != 0)
				{
					// Check if wait for sequences is already started.
					DbC.Assert(this, _IsWaitStarted == false, "Waiting is already started.");

					for (Int32 i = 0; i < contexts.Length; i++)
					{
						SequenceContext context = contexts[i];
						DbC.Assert(this, context != null, "Sequence context cannot be null.");

						// Must be done before evenct add (before context can be delete)
						context.OnExecutionFinished += new SequenceContext.OnExecutionFinishedEventHandler(this.context_OnExecutionFinished);

						// If context does not exist
						if (!context.IsDisposed())
						{
							// Disposed contexts are subscribed to OnExecutionFinished but are not
							// counted, so their finish does not count toward the total.
							_WaitingSequencesCounter++;
							// Unhandled exceptions
							context.ExecutionResult.UnhandledExceptions.OnUnhandledException += new SequenceExceptionsHandler.UnhandledExceptionEventHandler(this.UnhandledExceptions_OnUnhandledException);
						}
					}
				}

				_IsWaitStarted = true;
			}
		}

		/// <summary>
		/// Blocks until every counted sequence has finished, then removes all subscriptions and
		/// rethrows the last unhandled exception reported by any awaited sequence.
		/// </summary>
		internal void EndWait()
		{
			if (_WaitingSequencesCounter > 0)
			{
				// The counter is read without the lock; a sequence that has already finished
				// leaves it at zero, so there is no wait.
				_SyncEvent.WaitOne();
			}

			// Remove event handlers and deallocate handlers.
			lock(this)
			{				
				// Check if wait for sequences is started.
				DbC.Assert(this, _IsWaitStarted == true, "Waiting is not started.");

				foreach(SequenceContext context in _Contexts)
				{
					DbC.Assert(this, context != null, "Sequence context cannot be null.");

					context.OnExecutionFinished -= new SequenceContext.OnExecutionFinishedEventHandler(this.context_OnExecutionFinished);
					// If context does not exist, event UnhandledException was not subscribe
					if (!context.IsDisposed())
					{
						context.ExecutionResult.UnhandledExceptions.OnUnhandledException -= new SequenceExceptionsHandler.UnhandledExceptionEventHandler(this.UnhandledExceptions_OnUnhandledException);
					}
				}

				_IsWaitStarted = false;

				// Remove subscriber.
				_Contexts.Clear();

				if (_IsOnSequenceContextRegisteredEventUsed)
				{
					CoRoutine.OnSequenceContextRegistered -= new CoRoutine.RegisterContextEventHandler(this.CoRoutine_OnSequenceContextRegistered);
				}
				_DomainName               = String.Empty;
				_IsOnSequenceContextRegisteredEventUsed = false;

				_WaitingSequencesCounter = 0;
				_SyncEvent.Reset();
			}

			// Throw exception if some sequence is finished with exception.
			if (_LastException != null)
			{
				// Only the most recent exception is rethrown; earlier ones are overwritten in
				// UnhandledExceptions_OnUnhandledException.
				Exception lastException = _LastException;
				_LastException = null;
				throw lastException;
			}
		}

		/// <summary>
		/// The registration handler is attached before the domain's contexts are subscribed, so a
		/// sequence started in between is still caught.
		/// </summary>
		internal void BeginWait(String sequenceDomainName)
		{
			_IsOnSequenceContextRegisteredEventUsed = true;
			_DomainName               = sequenceDomainName;
			CoRoutine.OnSequenceContextRegistered += new CoRoutine.RegisterContextEventHandler(this.CoRoutine_OnSequenceContextRegistered);

			SequenceContext[] contexts  = CoRoutine.SequenceDomains.GetDomainSequences(sequenceDomainName);

			this.BeginWait(contexts);
		}


		/// <summary>
		/// _DomainName stays empty here, so every newly registered context is awaited, whatever its
		/// domain.
		/// </summary>
		internal void BeginWaitAllSequences(SequenceContext[] contexts)
		{
			_IsOnSequenceContextRegisteredEventUsed = true;

			CoRoutine.OnSequenceContextRegistered += new CoRoutine.RegisterContextEventHandler(this.CoRoutine_OnSequenceContextRegistered);
			this.BeginWait(contexts);

		}

		#endregion

		#region Private Methods

		private void context_OnExecutionFinished(SequenceContext context)
		{
			// It means, that someone generates event counter times
			DbC.Assert(this, _WaitingSequencesCounter > 0, "There are no waiting sequences. Perhaps it is wrong number of OnExecutionFinished events.");

			lock(this)
			{
				// The event is set when the counter reaches zero; because it is a manual reset
				// event, it remains signalled until EndWait resets it.
				_WaitingSequencesCounter--;

				if (_WaitingSequencesCounter == 0)
				{
					_SyncEvent.Set();
				}
			}
		}

		private void UnhandledExceptions_OnUnhandledException(SequenceContext context, Exception exception)
		{
			lock(this)
			{
				_LastException = exception;
			}
		}

		/// <summary>
		/// Called every time a new sequence context has been registered with the 
		///	sequence manager.
		/// </summary>
		/// <remarks>
		///	We have to register any sequence context even if we are only interested
		///	to catch sequence contexts belonging to certain domain. This is because
		///	we would run in a race condition if we discarded any context when it was
		///	registered by the sequence manager and then waited for contexts belonging
		///	to a sequence domain.
		/// </remarks>
		private void CoRoutine_OnSequenceContextRegistered(SequenceContext context)
		{
			DbC.RequireParameterNotNull(this, context);

			lock(this)
			{
				// Parameter DomainName: _DomainName == string.Empty, IsWaitAllSequences
				if (_DomainName == String.Empty || context.ContextInformation.SequenceDomainName == _DomainName)
				{
					_Contexts.Add(context);

					context.OnExecutionFinished += new SequenceContext.OnExecutionFinishedEventHandler(this.context_OnExecutionFinished);

					// If context does not exist
					if (!context.IsDisposed())
					{
						_WaitingSequencesCounter++;
						// Unhandled exceptions
						context.ExecutionResult.UnhandledExceptions.OnUnhandledException += new SequenceExceptionsHandler.UnhandledExceptionEventHandler(this.UnhandledExceptions_OnUnhandledException);
					}
				}
			}
		}
		#endregion																  

		#region Private Members

		private ManualResetEvent _SyncEvent;
		private Int32            _WaitingSequencesCounter;
		private Exception        _LastException;
		private Boolean          _IsWaitStarted;
		private ArrayList        _Contexts;
		private String			 _DomainName;
		private Boolean          _IsOnSequenceContextRegisteredEventUsed;
		private Boolean			 _Disposed = false;
		#endregion
		
	}
}
