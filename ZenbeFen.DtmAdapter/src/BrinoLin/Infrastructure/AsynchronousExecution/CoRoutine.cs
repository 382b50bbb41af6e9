using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{
	//-------------------------------------------------------------------------
	//
	//   Coroutine support for BrinoLin
	//
	//-------------------------------------------------------------------------

	/// <summary>
	/// Provides asynchronous coroutine support for BrinoLin Framework
	/// </summary>
	/// <remarks><para>CoRoutine is a full-featured coroutine implementation for C# language.
	/// It is simpler compared to the well-known implementations of the coroutines because it is not
	/// based on the multi-threaded environment, it provides more capabilities and diagnostics.
	/// CoRoutine can be described as a tool for simplification of the asynchronous functions with multiple callbacks.
	/// You can find a detail description of the capabilities of this library in the following article:</para>
	/// <para>C# Coroutines, Part 1 (http://www.codeproject.com/csharp/CSharpCoroutines1.asp)</para></remarks>
	internal sealed class CoRoutine
	{
		//---------------------------------------------------------------------
		// Members

		///<summary>
		/// The collection of SequenceContexts.
		///</summary>
		internal static Hashtable _ExecutionContexts = new Hashtable();
		internal static object _SyncRoot = new object();
		static private SequenceDomains _SequenceDomains = new SequenceDomains();
		static private readonly Type MyType = typeof(CoRoutine);
		///<summary>
		/// Generates unique Request identifiers for sequence function.
		///</summary>
		internal static SequenceIdentifierFactory _IdentifierFactory = new SequenceIdentifierFactory (_ExecutionContexts);


		//---------------------------------------------------------------------
		// Constructors

		private CoRoutine()
		{}


		/// <summary>
		///  Returns an object that can be used to synchronize access to the list of sequence contexts.
		/// </summary>
		public static object SyncRoot
		{ get { return _SyncRoot; } }


		/// <summary>
		///  Returns a set of sequence domains that are running at the moment
		/// </summary>
		public static SequenceDomains SequenceDomains
		{ get { return _SequenceDomains; } }


		/// <summary>
		///  Returns the request identifier that means that the sequence execution is finished.
		/// </summary>
		public static int UndefinedRequestIdentifier
		{ get { return -1; } }


		//---------------------------------------------------------------------
		// Methods

		internal delegate void RegisterContextEventHandler (SequenceContext context);
		internal static event RegisterContextEventHandler OnSequenceContextRegistered;

		/// <summary>
		/// Registers request identifiers associated with the sequence context.
		/// </summary>
		/// <remarks><para> In some cases a sequence function creates multiple asynchronous calls at once and
		/// to identify the required entry in the results collection uses a request identifier of
		/// asynchronous operation. </para>
		/// <para>This method associates one or several request identifiers with the sequence context object. It means that
		/// the sequence context is created outside ot the sequence context and the sequence operations are
		/// performed into "parent" sequence context. </para>
		/// <para>This method is not a part of public API and should be used by FDT Frame and device
		/// developers when `RegisterRequest` method is executed by the DTM component.</para></remarks>
		/// <param name="context">The SequenceContext instance used to schedule the asynchronous operations.</param>
		/// <param name="collection">The request identifiers managed by the client (FDT Frame).</param>
		[EditorBrowsable (EditorBrowsableState.Never)]
		internal static void RegisterReferenceIdentifiers (SequenceContext context, RequestIdentifierCollection collection)
		{
			DbC.RequireParameterNotNull (MyType, context);
			DbC.RequireParameterNotNull (MyType, collection);
			DbC.Require (MyType, context.ExecutionState != SequenceContext.SequenceExecutionState.Disposed, "Sequence context object is already disposed.");
			DbC.Require (MyType, (collection.Count > 0), "Collection cannot be empty.");
			registerExecutionContext (collection, context);
		}


		/// <summary>
		/// Unregister request identifiers associated with the sequence context.
		/// </summary>
		/// <remarks><para> Used to report the end of FDT requests execution to FDT Frame.</para>
		/// <para>This method is not a part of public API and should be used by FDT Frame and
		/// device developers when `UnRegisterRequest` method is executed by the DTM component.</para></remarks>
		/// <param name="collection">The request identifiers managed by the client (FDT Frame).</param>
		[EditorBrowsable (EditorBrowsableState.Never)]
		internal static void UnregisterReferenceIdentifiers (RequestIdentifierCollection collection)
		{
			DbC.RequireParameterNotNull (MyType, collection);
			DbC.Require (MyType, (collection.Count > 0), "Collection cannot be empty.");
			unregisterExecutionContext (collection);
		}


		/// <summary>
		/// Creates the request identifier for a sequence function.
		/// </summary>
		/// <remarks><para>This method should be used when the sequence function is developed without BrinoLin.
		/// For example, devices developers that want to use own type-specific implementation of sequence functions.</para>
		/// <para>This method registers a request identifier in the sequence framework and puts it into collection of active asynchronous sequence operations</para></remarks>
		/// <returns>the request identifier</returns>
		internal static int CreateSequenceIdentifier()
		{ return _IdentifierFactory.Create(); }


		/// <summary>
		/// Executes the sequence function.
		/// </summary>
		/// <remarks><para>The SequenceContext object that is passed into the SequenceFunction should be already initialized.</para>
		/// <para>This method should be used when the sequence function is developed without BrinoLin.
		/// For example, devices developers that want to use own type-specific implementation of sequence functions.</para>
		/// <para><c>CancelSequence</c> method can be used to abort execution of the sequence function.</para></remarks>
		/// <param name="context">The initialized SequenceContext.</param>
		/// <param name="sequenceParameters">The input parameters.</param>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public static void ExecuteSequence (SequenceContext context, params object[] sequenceParameters)
		{
			bool breakAfterYield = false;
			DbC.RequireParameterNotNull (MyType, context);
			DbC.Require (MyType, context.ExecutionState != SequenceContext.SequenceExecutionState.Disposed, "Sequence context object is already disposed.");
			context.SequenceParameters = sequenceParameters;

			// The parent is read before the run starts because a finished run can dispose this
			// context when IsAutoDispose is set. The parent then learns whether the child stopped
			// at a Yield.
			SequenceContext parentContext = context.ContextInformation.ParentSequenceContext;
			// synchronize the sequence function execution in multithreaded environment
			if (context.ContextInformation.IsSynchronized == false)
			{
				// A context not marked as synchronized is run under its own SyncRoot, so an
				// Execute and a Continue on the same context can't overlap. A synchronized context
				// is run without this lock.
				lock (context.ContextInformation.SyncRoot)
				{
					breakAfterYield = executeSequence (context);
				}
			}
			else
				breakAfterYield = executeSequence (context);

			// Only child contexts have a parent. The flag is overwritten on every call, so the
			// parent always reflects the most recent child run.
			if (parentContext != null)
				parentContext.BreakAfterYield = breakAfterYield;
		}


		/// <summary>
		/// Gets the boolean value that describes whether the function associated with the request identifier is being executed or not.
		/// </summary>
		/// <remarks><para>The sequence function execution cannot be continued (SequenceContext.Yield, SequenceContext.Fail)
		/// if it is already finished.</para>
		/// <para>This method can help protecting sequence context from calls SequenceContext.Yield, SequenceContext.Fail after already becoming disposed.</para></remarks>
		/// <param name="requestIdentifier">the request identifier</param>
		/// <returns><c>true</c> if the function is being executed, otherwise <c>false</c>.</returns>
		public static bool IsSequenceRunning (int requestIdentifier)
		{
			bool isRunning = false;
			// An unknown identifier is not an error here. It simply reports false, so callers can
			// probe identifiers that have already finished and been removed.
			SequenceContext context = getSequenceContext (requestIdentifier, false);
			if (context != null)
			{
				// synchronize the sequence function execution in multithreaded environment
				if (context.ContextInformation.IsSynchronized == false)
				{
					lock (context.ContextInformation.SyncRoot)
					{
						isRunning = isSequenceRunning (context);
					}
				}
				else
					isRunning = isSequenceRunning (context);
			}

			return isRunning;
		}


		internal static SequenceContext GetSequenceContext (int requestIdentifier)
		{ return getSequenceContext (requestIdentifier, true); }

		/// <summary>
		/// Continues the function execution after the asynchronous call.
		/// </summary>
		/// <remarks><para>This method is used inside the sequence function to finish the execution of the asynchronous operation
		/// marked by the Request Identifier and continue the asynchronous sequence function execution.</para>
		/// <para>This method should be used when the sequence function is developed without BrinoLin.
		/// For example, devices developers that want to use own type-specific implementation of sequence functions.</para>
		/// <para>The current multi-thread synchronization model in BrinoLin doesn't use the critical sections inside
		/// ContinueSequence call. Because of this, it is recommended to call Yield() only once in a sequence function
		/// unless the multi-thread execution synchronization mode is activated. To activate it use
		/// [Sequence (<c>SequenceSynchronizationType</c>.Required)] attribute. The recommended calls of
		/// ContinueSequence method are inside the asynchronous callbacks.</para></remarks>
		/// <param name="requestIdentifier">the request identifier used input parameter</param>
		public static void ContinueSequence (int requestIdentifier)
		{
			AsyncResult asyncResult = new AsyncResult (requestIdentifier);
			ContinueSequence (requestIdentifier, asyncResult);
		}


		/// <summary>
		/// Continues the function execution after the asynchronous call.
		/// </summary>
		/// <remarks><para>This method is used inside the sequence function to finish the execution of the asynchronous operation
		/// marked by the Request Identifier and continue the asynchronous sequence function execution.</para>
		/// <para>This method should be used when the sequence function is developed without BrinoLin.
		/// For example, devices developers that want to use own type-specific implementation of sequence functions.</para>
		/// <para>The current multi-thread synchronization model in BrinoLin doesn't use the critical sections inside
		/// ContinueSequence call. Because of this, it is recommended to call Yield() only once in a sequence function
		/// unless the multi-thread execution synchronization mode is activated. To activate it use
		/// [Sequence (<c>SequenceSynchronizationType</c>.Required)] attribute. The recommended calls of
		/// ContinueSequence method are inside the asynchronous callbacks.</para></remarks>
		/// <param name="requestIdentifier">the request identifier used input parameter</param>
		/// <param name="asyncResult">the completion result of the called asynchronous function.</param>
		public static void ContinueSequence (int requestIdentifier, AsyncResult asyncResult)
		{
			DbC.RequireParameterNotNull (MyType, asyncResult);
			// Unlike cancel and probe, continuing an unknown identifier fails through DbC, because
			// a result must belong to a registered sequence.
			SequenceContext context = getSequenceContext (requestIdentifier, true);
			// synchronize the sequence function execution in multithreaded environment
			if (context.ContextInformation.IsSynchronized == false)
			{
				lock (context.ContextInformation.SyncRoot)
				{
					continueSequence (requestIdentifier, context, asyncResult);
				}
			}
			else
				continueSequence (requestIdentifier, context, asyncResult);
		}

		/// <summary>
		/// Continues the function execution after the asynchronous call.
		/// </summary>
		/// <remarks><para>This method is used inside the sequence function to finish the execution of the asynchronous operation
		/// marked by the Request Identifier and continue the asynchronous sequence function execution.</para>
		/// <para>This method should be used when the sequence function is developed without BrinoLin.
		/// For example, devices developers that want to use own type-specific implementation of sequence functions.</para>
		/// <para>The current multi-thread synchronization model in BrinoLin doesn't use the critical sections inside
		/// ContinueSequence call. Because of this, it is recommended to call Yield() only once in a sequence function
		/// unless the multi-thread execution synchronization mode is activated. To activate it use
		/// [Sequence (<c>SequenceSynchronizationType</c>.Required)] attribute. The recommended calls of
		/// ContinueSequence method are inside the asynchronous callbacks.</para></remarks>
		/// <param name="requestIdentifier">the request identifier used input parameter</param>
		/// <param name="resultValue">the BrinoLin exception that is passed to the finished query method of communication channel object.</param>
		/// <param name="data">the output data passed from the finished query method of communication channel object.</param>
		public static void ContinueSequence (int requestIdentifier, BrinoLinException resultValue, params object[] data)
		{
			AsyncResult asyncResult = new AsyncResult (requestIdentifier, resultValue, data);
			ContinueSequence (requestIdentifier, asyncResult);
		}

		/// <summary>
		/// Cancels the sequence execution.
		/// </summary>
		/// <remarks><para>This method is used to cancel the waiting entry in sequence context; the sequence function will be called with
		/// an exception parameter.</para>
		/// <para>After this call all the asynchronous result entries in sequence context are completed with CanceledByUserException.</para></remarks>
		/// <param name="requestIdentifier">the request identifier</param>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public static void CancelSequence (int requestIdentifier)
		{
			// Cancelling an identifier that is not registered does nothing, so a repeated cancel
			// is harmless.
			SequenceContext context = getSequenceContext (requestIdentifier, false);
			if (context != null)
			{
				// synchronize the sequence function execution in multithreaded environment
				if (context.ContextInformation.IsSynchronized == false)
				{
					lock (context.ContextInformation.SyncRoot)
					{
						cancelSequenceExecution (context);
					}
				}
				else
					cancelSequenceExecution (context);
			}
		}

		/// <summary>
		/// Cancels the search operations in the sequence context.
		/// </summary>
		/// <remarks><para>This method is used to cancel the execution of all entries in sequence contexts;</para>
		/// <para>After this call all the asynchronous result entries in all sequence contexts are completed with CanceledByUserException.</para></remarks>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public static void CancelSequence ()
		{
			// The table is copied under the global lock and the cancels run afterwards. Each
			// cancel removes its entry from _ExecutionContexts, and enumerating the live Hashtable
			// while it changes would throw.
			SequenceContext[] contextList = null;
			lock (_SyncRoot)
			{
				contextList = new SequenceContext [_ExecutionContexts.Values.Count];
				_ExecutionContexts.Values.CopyTo (contextList, 0);
			}

			foreach (SequenceContext context in contextList)
			{
				// A context registered under several identifiers appears once per identifier in
				// the copy. A later copy whose identifier was already unregistered is skipped by
				// the not-found check in CancelSequence.
				CancelSequence (context.RequestIdentifier);
			}
		}

		/// <summary>
		/// Cancel all sequence operations that belongs to sequence domain specified by the parameter.
		/// </summary>
		/// <remarks><para>One of the idea behind the BrinoLin implementation is an asynchronous "feature" in the
		/// multi-tasking real-time applications. The asynchronous functions should be executed at the same time and also canceled at the same time.
		/// In this case the sequence operation can wait the signal for cancellation of the waiting operations in the
		/// corresponding domain. All the sequence contexts can be canceled by domain name using <c>CancelSequence</c> method.</para>
		/// <para>You can find a detail description of the capabilities of this library in the following article:</para>
		/// <para>C# Coroutines, Part 1 (http://www.codeproject.com/csharp/CSharpCoroutines1.asp)</para></remarks>
		/// <param name="sequenceDomainName">the name of the sequence domain</param>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public static void CancelSequence (string sequenceDomainName)
		{
			// The domain list is copied under the global lock and the cancels run afterwards, so
			// the global lock is not held while a context lock is taken.
			ArrayList contextList = new ArrayList();
			lock (_SyncRoot)
			{
				foreach (SequenceContext context in _SequenceDomains.GetDomainSequences (sequenceDomainName))
					contextList.Add (context);
			}

			foreach (SequenceContext context in contextList)
			{
				// A context in the domain list may already be disposed by an earlier cancel or
				// finish. Those contexts are skipped so they are not cancelled twice.
				if (context.IsDisposed() == false)
				{
					CancelSequence (context.RequestIdentifier);
				}
			}
		}


		/// <summary>
		/// Forces the thread to wait until the sequence domain finishes the execution of all the sequence functions. A non-zero AsyncResult value indicates that the function execution is not finished yet.
		/// </summary>
		/// <remarks><para>This method blocks the current thread and waits until the sequence (entry associated with the request identifier) results are ready for use.</para>
		/// <para>Note: This can be useful when there is only one asynchronous operation in a sequence function,
		/// but not critical section for the current implementation. In this case we can safely execute one call of
		/// this function synchronously and call it as follows CoRoutine.EndWait (CoRoutine.Execute ("SequenceFunctionName");
		/// This can also be used in the console applications where the sequence context object is not used.</para></remarks>
		/// <param name="sequenceDomainName">The name of the sequence domain</param>
		/// <returns>The object that contains the information about the timeout exception and the completion results.</returns>
		/// <example>
		/// In this example the application creates one execution context for connected devices, sends the
		/// requests in all sequence contexts and waits until the execution of functions is finished. The common
		/// wait for the whole application is not the recommended approach for easy extensible applications. But, when the application
		/// creates one instance of the context for all the functions the wait for all asynchronous functions is
		/// the only way. In this case don't use more than one call of a particular sequence function at the same time.
		/// Because of this, the names of the sequence functions in the example are important.
		/// </example>
		public static SequenceWaitHandle BeginWait (string sequenceDomainName)
		{
			SequenceSynchronization synchro = new SequenceSynchronization ();
			synchro.BeginWait (sequenceDomainName);
			return new SequenceWaitHandle (synchro);
		}


		/// <summary>
		/// Forces the thread to wait until the sequence functions finish the execution. A non-zero AsyncResult value indicates that the function execution is not finished yet.
		/// </summary>
		/// <remarks><para>This method blocks the current thread and waits until the sequence (entry associated with the request identifier) results are ready for use.</para>
		/// <para>Note: This can be useful when there is only one asynchronous operation in a sequence function,
		/// but not critical section for the current implementation. In this case we can safely execute one call of
		/// this function synchronously and call it as follows CoRoutine.EndWait (CoRoutine.Execute ("SequenceFunctionName");
		/// This can also be used in the console applications where the sequence context object is not used.</para></remarks>
		/// <example>
		/// In this example the application creates one execution context for connected devices, sends the
		/// requests in all sequence contexts and waits until the execution of functions is finished. The common
		/// wait for the whole application is not the recommended approach for easy extensible applications. But, when the application
		/// creates one instance of the context for all the functions the wait for all asynchronous functions is
		/// the only way. In this case don't use more than one call of a particular sequence function at the same time.
		/// Because of this, the names of the sequence functions in the example are important.
		/// </example>
		/// <param name="contexts">The sequence contexts to wait for.</param>
		/// <returns>The object that contains the information about the timeout exception and the completion results.</returns>
		public static SequenceWaitHandle BeginWait (params SequenceContext[] contexts)
		{
			SequenceSynchronization synchro = new SequenceSynchronization ();
			synchro.BeginWait (contexts);
			return new SequenceWaitHandle (synchro);
		}


		/// <summary>
		/// Forces the thread to wait until the sequence functions finish the execution. A non-zero AsyncResult value indicates that the function execution is not finished yet.
		/// </summary>
		/// <remarks><para>This method blocks the current thread and waits until the sequence (entry associated with the request identifier) results are ready for use.</para>
		/// <para>Note: This can be useful when there is only one asynchronous operation in a sequence function,
		/// but not critical section for the current implementation. In this case we can safely execute one call of
		/// this function synchronously and call it as follows CoRoutine.EndWait (CoRoutine.Execute ("SequenceFunctionName");
		/// This can also be used in the console applications where the sequence context object is not used.</para>
		/// Please use the method only when the asynchronous operations are started in the sequence context that is not used by other asynchronous operations.</remarks>
		/// <example>
		/// In this example the application creates one execution context for connected devices, sends the
		/// requests in all sequence contexts and waits until the execution of functions is finished. The common
		/// wait for the whole application is not the recommended approach for easy extensible applications. But, when the application
		/// creates one instance of the context for all the functions the wait for all asynchronous functions is
		/// the only way. In this case don't use more than one call of a particular sequence function at the same time.
		/// Because of this, the names of the sequence functions in the example are important.
		/// </example>
		/// <returns>The object that contains the information about the timeout exception and the completion results.</returns>
		public static SequenceWaitHandle BeginWait ()
		{
			// This is the same snapshot pattern as the global cancel. Contexts registered after
			// the copy is taken are not waited for.
			SequenceContext[] contextList = null;
			lock (_SyncRoot)
			{
				contextList = new SequenceContext [_ExecutionContexts.Values.Count];
				_ExecutionContexts.Values.CopyTo (contextList, 0);
			}

			SequenceSynchronization synchro = new SequenceSynchronization ();
			synchro.BeginWaitAllSequences (contextList);
			return new SequenceWaitHandle (synchro);
		}


		/// <summary>
		/// Forces the thread to wait until the sequence function finishes the execution.
		/// </summary>
		/// <remarks><para>This method blocks the current thread and waits until the sequence (entry associated with the request identifier) results are ready for use.</para>
		/// <para>Note: This can be useful when there is only one asynchronous operation in a sequence function,
		/// but not critical section for the current implementation. In this case we can safely execute one call of
		/// this function synchronously and call it as follows CoRoutine.EndWait (CoRoutine.Execute ("SequenceFunctionName");
		/// This can also be used in the console applications where the sequence context object is not used.</para></remarks>
		/// <example>
		/// In this example the application creates one execution context for connected devices, sends the
		/// requests in all sequence contexts and waits until the execution of functions is finished. The common
		/// wait for the whole application is not the recommended approach for easy extensible applications. But, when the application
		/// creates one instance of the context for all the functions the wait for all asynchronous functions is
		/// the only way. In this case don't use more than one call of a particular sequence function at the same time.
		/// Because of this, the names of the sequence functions in the example are important.
		/// </example>
		/// <param name="waitHandle">the instance of object that contains the execution data.</param>
		public static void EndWait (SequenceWaitHandle waitHandle)
		{
			DbC.RequireParameterNotNull (MyType, waitHandle);
			// The handle is disposed even when EndWait throws, so a handle can be ended only once.
			using (waitHandle)
			{
				waitHandle.SequenceSynchronization.EndWait ();
			}
		}

		/// <summary>
		/// Assert function that can be used on places in the sequence functions when the execution continues from a different thread.
		/// </summary>
		/// <remarks><para>This method validates the sequence context synchronization settings in the multi-threaded execution environment.</para>
		/// <para>The developer of the asynchronous sequence function, its framework or device specific implementation, can evaluate potential synchronization
		/// problem that happens when the multi-thread operation that requires synchronization is executed and the sequence context synchronization
		/// mode is not set. To do this, insert the call <c>AssertSynchronizationRequired</c> method and specify the request identifier inside the
		/// code that hits the synchronization problem. This will let the developer know when the sequence context synchronization mode should
		/// be changed to multi-thread synchronized work.</para>
		/// <para>Note: The method doesn't generate any code or output in the RELEASE version of the DTM. Note, please, add a command line
		/// define "DEBUG" to the compilation command line for the sources with DTM() attribute, to generate a message in the diagnostics window.</para></remarks>
		/// <param name="requestIdentifier">the request identifier</param>
		[EditorBrowsable (EditorBrowsableState.Never)]
		[Conditional ("DEBUG")]
		public static void AssertSynchronizationRequired (int requestIdentifier)
		{
			SequenceContext context = getSequenceContext (requestIdentifier, false);
			// The assertion is checked only while the function is actively executing. A suspended
			// or finished context, or an unknown identifier, passes silently.
			if (context != null && context.ExecutionState == SequenceContext.SequenceExecutionState.Executing)
			{
				DbC.Assert (MyType, (context.ContextInformation.IsSynchronized == false), "The sequence context has a wrong synchronization type because the multi-threaded execution environment is used. Please set the parameter 'sequenceSynchronizationType' in Sequence attribute constructor to the SequenceSynchronizationType.Required value.");
			}
		}


		//---------------------------------------------------------------------
		// Private methods
		private static void registerExecutionContext (int requestIdentifier, SequenceContext context)
		{
			bool registerOk = false;
			lock (_SyncRoot)
			{
				// The context joins its domain before the duplicate check, so a rejected duplicate
				// still appears in the domain list.
				_SequenceDomains.AddSequence (context);
				if (_ExecutionContexts.Contains (requestIdentifier) == false)
				{
					_ExecutionContexts.Add (requestIdentifier, context);
					// The event handler runs inside the global lock. A handler that waits on
					// another thread which needs _SyncRoot would block both.
					if (OnSequenceContextRegistered != null)
						OnSequenceContextRegistered (context);
					registerOk = true;
				}
			}

			if (registerOk == false)
			{
				// The failure is raised after the lock is released, so DbC.Fail never runs while
				// _SyncRoot is held.
				DbC.Fail (MyType, "The specified sequence execution context already exists: " + requestIdentifier);
			}
		}

		/// <summary>
		///  Registers the execution context that contains multiple request identifiers for sequence function
		///  There is no exceptions handling at the moment because this function shouldn't throw
		///  </summary>
		private static void registerExecutionContext (RequestIdentifierCollection collection, SequenceContext context)
		{
			lock (_SyncRoot)
			{
				foreach (int requestIdentifier in collection)
				{
					// Hashtable.Add throws on a duplicate key. An identifier in the collection
					// that is already registered therefore aborts the loop, leaving the earlier
					// identifiers registered. These identifiers are not added to any domain.
					_ExecutionContexts.Add (requestIdentifier, context);
					if (OnSequenceContextRegistered != null)
						OnSequenceContextRegistered (context);
				}
			}
		}


		/// <summary>
		///  Unregisters the execution context that contains multiple request identifiers for sequence function
		///  There is no exceptions handling at the moment because this function shouldn't throw
		///  </summary>
		private static void unregisterExecutionContext (RequestIdentifierCollection collection)
		{
			lock (_SyncRoot)
			{
				foreach (int requestIdentifier in collection)
				{
					// Identifiers that are not present are ignored. The domain list is not
					// touched, because the collection variant never added to it.
					if (_ExecutionContexts.Contains (requestIdentifier))
						_ExecutionContexts.Remove (requestIdentifier);
				}
			}
		}


		/// <summary>
		///  Unregisters the single execution context for sequence function
		///  </summary>
		private static void unregisterExecutionContext (int requestIdentifier)
		{
			bool unregisterOk = false;
			lock (_SyncRoot)
			{
				if (_ExecutionContexts.Contains (requestIdentifier))
				{
					// The context is removed from its domain before the table entry is dropped, so
					// the domain list and the table change together under one lock.
					SequenceContext sequenceContext = _ExecutionContexts [requestIdentifier] as SequenceContext;
					SequenceDomains.RemoveSequence (sequenceContext);
					_ExecutionContexts.Remove (requestIdentifier);
					unregisterOk = true;
				}
			}

			// The assertion runs outside the lock. It fires when the identifier was already
			// removed, for example by an earlier cancel.
			DbC.Assert (MyType, unregisterOk, "The specified sequence execution context is not found.");
		}


		/// <summary>
		///  Executes the sequence function and returns the information about the execution state
		///  Returns true if the Yield (1) function is called inside the sequence function.
		///  </summary>
		private static bool executeSequence (SequenceContext context)
		{
			bool breakAfterYield = false;

			// this function updates the execution context of the sequence function
			context.Reset ();
			// register the execution context and all alternative request identifiers
			registerExecutionContext (context.RequestIdentifier, context);
			// set the execution result for the current sequence function
			context.SetSequenceResult (BrinoLinException.Success);
			// execute the sequence with exception handling
			callSequenceFunction (context);
			// update the parent response only when the child execution is finished; in the middle of the execution nothing will happen
			updateParentContext (context, false);

			// SuspendedAfterYield means the function returned at a Yield and waits for
			// ContinueSequence. Any other state means it finished or failed during this call.
			if (context.ExecutionState == SequenceContext.SequenceExecutionState.SuspendedAfterYield)
				breakAfterYield = true;

			return breakAfterYield;
		}


		/// <summary>
		///  Returns the information about the execution state for sequence function with Request identifier specified by parameter.
		///  </summary>
		private static bool isSequenceRunning (SequenceContext context)
		{
			bool isRunning = false;
			// Initialized counts as running, so a context that is registered but not yet entered
			// reports true.
			if (context.ExecutionState == SequenceContext.SequenceExecutionState.Executing
				|| context.ExecutionState == SequenceContext.SequenceExecutionState.Initialized
				|| context.ExecutionState == SequenceContext.SequenceExecutionState.SuspendedAfterYield)
			{
				isRunning = true;
			}

			return isRunning;
		}


		/// <summary>
		///  Gets the SequenceContext instance associated with the specified request identifier
		///  </summary>
		private static SequenceContext getSequenceContext (int requestIdentifier, bool throwException)
		{
			SequenceContext sequenceContext = null;

			object sequenceObject = null;
			lock (_SyncRoot)
			{
				// The Hashtable indexer returns null for a missing key instead of throwing, so an
				// unknown identifier yields null here.
				sequenceObject = _ExecutionContexts [requestIdentifier];
			}

			if (sequenceObject != null)
				sequenceContext = sequenceObject as SequenceContext;
			// A non-SequenceContext value is treated like a missing entry.
			if (sequenceContext == null && throwException)
				DbC.Fail (MyType, "Unknown Request identifier: " + requestIdentifier);

			return sequenceContext;
		}


		/// <summary>
		///  Called when the sequence function is finished with AsyncResult value
		///  </summary>
		private static void finalizeExecution (SequenceContext context)
		{
			finalizeExecution (context, null);
		}


		/// <summary>
		///  Called when the sequence function is finished with Exception
		///  </summary>
		private static void finalizeExecution (SequenceContext context, Exception exception)
		{
			bool finalized = false;
			bool raiseException = false;

			DbC.RequireNotDisposed (MyType, context.IsDisposed());

			// when exception occurs in one of the child sequences we should check the parent state,
			// off course if the child has a parent sequence context
			if (context.ExecutionResult.UnhandledExceptions.IsExceptionRaised() == false)
				context.ExecutionResult.UnhandledExceptions.UnhandledException = exception;
			if (context.ExecutionResult.UnhandledExceptions.IsExceptionRaised())
			{
				// A root context is finalized and rethrows the exception to its caller.
				if (context.ContextInformation.IsChildContext == false)
				{
					finalized = true;
					raiseException = true;
				}
				else
				{
					// A child hands its exception to the parent and finalizes only if the parent
					// has none yet. If the parent already holds an exception, the child stays
					// registered unless it is also finished.
					if (context.ContextInformation.ParentSequenceContext.ExecutionResult.UnhandledExceptions.IsExceptionRaised() == false)
					{
						context.ContextInformation.ParentSequenceContext.ExecutionResult.UnhandledExceptions.UnhandledException = context.ExecutionResult.UnhandledExceptions.UnhandledException;
						finalized = true;
					}
				}

				// Exceptions from callSequenceFunction are wrapped in CoRoutineException before
				// they reach this point, so this check holds for them. The failure becomes the
				// sequence result with empty data.
				DbC.Require (MyType, (context.ExecutionResult.UnhandledExceptions.UnhandledException is BrinoLinException), "Exception should be wrapped into BrinoLinException");
				context.SetSequenceResult (context.ExecutionResult.UnhandledExceptions.UnhandledException as BrinoLinException, new object[0]);
			}
			else if (exception != null)
			{
				// With an exception but no recorded unhandled exception, the context is still
				// finalized.
				finalized = true;
			}

			if (finalized || context.IsFinished())
			{
				// The context is unregistered before it is disposed or finalized, so lookups made
				// during disposal no longer find it.
				unregisterExecutionContext (context.RequestIdentifier);
				if (context.ContextInformation.IsAutoDispose)
				{
					context.Dispose();
				}
				else
				{
					context.FinalizeExecution();
				}
				if (raiseException)
				{
					// The throw comes last, after cleanup, so a failed root sequence never stays
					// in the table.
					throw context.ExecutionResult.UnhandledExceptions.UnhandledException;
				}
			}
		}


		/// <summary>
		///  Call SequenceFunction with exception handling for the root sequence
		/// </summary>
		private static void callSequenceFunction (SequenceContext context)
		{
			Exception rootSequenceException = null;
			try
			{
				// The function runs up to its next Yield or its end. One call covers only one
				// segment of the sequence.
				context.ContextInformation.SequenceFunction (context);
			}
			catch (Exception ex)
			{
				// Any exception is wrapped so that finalizeExecution sees a BrinoLinException-derived
				// type.
				rootSequenceException = new CoRoutineException ("Unhandled exception in sequence function.", ex);
			}

			// update the parent response only when the child execution is finished; in the middle of the execution nothing will happen
			if (rootSequenceException != null)
				finalizeExecution (context, rootSequenceException);
			else
				finalizeExecution (context);
		}


		/// <summary>
		///  Continues the sequence function execution
		/// </summary>
		private static void continueSequence (int requestIdentifier, SequenceContext context, AsyncResult Result)
		{
			bool contextIsNotFinished = false;

			if (context != null)
			{
				// A context still inside its own function, such as one continued from the callback
				// before it reaches Yield, may be continued only if synchronous continue is
				// allowed.
				if (context.ExecutionState == SequenceContext.SequenceExecutionState.Executing &&
					context.ContextInformation.IsSynchronousContinueAllowed == false)
				{
					DbC.Fail (MyType, typeof(CannotContinueExecutionException),
                        "Execution cannot be continued because the call \"SequenceContext.Yield\" is missing. " +
                        "Please use \"Yield()\" call inside sequence function in case of single asynchronous operation or \".Yield(...)\" in case of multiple asynchronous operations. " +
                        "This error can also appear in multi-threaded environment. " +
                        "In this case use \"[Sequence(SequenceSynchronizationType.Required)]\" attribute to switch on the multi-threading support." + Environment.NewLine +
                        "The following function that failed to continue: " + context.ContextInformation.SequenceFunction.Method.DeclaringType.FullName + "." + context.ContextInformation.SequenceFunction.Method.Name + "()");
				}


				// save the result in the specified entry of the results container
				if (requestIdentifier != context.RequestIdentifier)
				{
					contextIsNotFinished = false;

					// for the WaitAll condition we should analyze the result of contextIsFinished
					int position = context.IndexOfMultipleRequestId (requestIdentifier);
					context.ExecutionResult.MultipleResults.SetAtPosition (position, Result);
					// While more results can still be added, the function is not resumed yet. Each
					// arriving result only fills its slot until the set is complete.
					if (context.ExecutionResult.MultipleResults.CanAppend())
						contextIsNotFinished = true; // use updateParentContext() afterward
				}
			}

            // Execution resumes only for the context's own identifier or for the last result of a
            // multi-request wait.
            if (context != null && contextIsNotFinished == false)
            {
                // check for the execution state
                if (context.ExecutionState != SequenceContext.SequenceExecutionState.SuspendedAfterYield &&
                        context.ContextInformation.IsSynchronousContinueAllowed == false)
                {
                    DbC.Fail (MyType, typeof (CannotContinueExecutionException),
                        "Execution cannot be continued because the call \"SequenceContext.Yield\" is missing. " +
                        "Please use \"Yield()\" call inside sequence function in case of single asynchronous operation or \".Yield(...)\" in case of multiple asynchronous operations. " +
                        "This error can also appear in multi-threaded environment. " +
                        "In this case use \"[Sequence(SequenceSynchronizationType.Required)]\" attribute to switch on the multi-threading support." + Environment.NewLine +
                        "The following function that failed to continue: " + context.ContextInformation.SequenceFunction.Method.DeclaringType.FullName + "." + context.ContextInformation.SequenceFunction.Method.Name + "(); ExecutionState=" + context.ExecutionState.ToString());
                }

                // This is a synchronous continue: the callback ran before the function reached
                // Yield. The result is stored and BreakAfterYield is cleared, and the function is
                // not re-entered, because it is still on the stack.
                if (context.ExecutionState != SequenceContext.SequenceExecutionState.SuspendedAfterYield &&
                    context.ContextInformation.IsSynchronousContinueAllowed == true)
                {
                    // BreakAfterYield must still be set from the child run, so a second
                    // synchronous continue for the same step fails.
                    DbC.Require (MyType, context.BreakAfterYield, "Continue was called before.");
                    // overwrite previous results as well
                    context.SetSequenceResult (Result);
                    context.BreakAfterYield = false;
                }
                else
                {
                    // save the result in the container with exception handling
                    if (requestIdentifier == context.RequestIdentifier)
                        context.ExecutionResult.MultipleResults.Append (Result);

                    // continue execution
                    callSequenceFunction (context);

                    // update the parent response only when the child execution is finished; in the middle of the execution nothing will happen
                    updateParentContext (context, true);
                }
            }
		}


		private static void updateParentContext (SequenceContext context, bool continueExecution)
		{
			// when child execution is finished and there is no wait: continue parent execution if it is not finished
			if (context.IsFinished() && context.ContextInformation.IsChildContext)
			{
				SequenceContext parentContext = context.ContextInformation.ParentSequenceContext;
				if (parentContext.IsFinished() == false)
				{
					AsyncResult childResult = context.ExecutionResult.Result;
					// A child that produced no result still reports an empty result under its own
					// identifier, so the parent is not left waiting.
					if (childResult == null)
						childResult = new AsyncResult (context.RequestIdentifier);
					DbC.Assert (MyType, (context.ExecutionResult.MultipleResults.Count == 1), "The child sequence should use \"SetSequenceResult\" for setting results of execution");

					// After a resumed child, the parent is continued as if its asynchronous call
					// completed. During the first run the parent is still on the stack, so its
					// result is only set.
					if (continueExecution)
						ContinueSequence (parentContext.RequestIdentifier, childResult);
					else
						parentContext.SetSequenceResult (childResult);
				}
			}
		}


		/// <summary>
		///  Cancel execution of the sequence context.
		///  SequenceResult field is set to SequenceCanceledException
		///  </summary>
		private static void cancelSequenceExecution (SequenceContext context)
		{
			// The cancel result is set before unregister and dispose, so anything reading the
			// result during disposal sees the cancellation.
			context.SetSequenceResult (new SequenceCanceledException());
			unregisterExecutionContext (context.RequestIdentifier);
			context.Dispose();
		}


		/// <summary>
		///  Starts late start threads for diagnosing the sequence context
		///  </summary>
		public static void LateStartDiagThreads()
		{
			if (SequenceDiagnosticThread.AreDiagThreadsEnabled == false)
			{
				// The snapshot lets the diagnostic threads start for contexts that were already
				// running. It is taken only when diagnostics were not enabled earlier.
				SequenceContext[] contextList = new SequenceContext [_ExecutionContexts.Values.Count];
				_ExecutionContexts.Values.CopyTo (contextList, 0);
				SequenceDiagnosticThread.LateStartDiagThreads (contextList);
			}
		}
	}


	internal sealed class ExecutionResult
	{
		//---------------------------------------------------------------------
		// private members

		private AsyncResultCollection _Results;
		/// <summary>
		/// The handler is supplied by the owner and is not created here, so several results may
		/// share one handler.
		/// </summary>
		private ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation.SequenceExceptionsHandler _ExceptionsHandler;

		/// <summary>
		/// Initializes a new instance of the <c>ExecutionResult</c> class.
		/// </summary>
		/// <param name="sequenceExceptionsHandler">The exceptions handler object.</param>
		internal ExecutionResult (ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation.SequenceExceptionsHandler sequenceExceptionsHandler)
		{
			this._Results = new AsyncResultCollection();
			this._ExceptionsHandler = sequenceExceptionsHandler;
		}


		/// <summary>
		/// Initializes a new instance of the <c>ExecutionResult</c> class.
		/// </summary>
		/// <param name="sequenceExceptionsHandler">The exceptions handler object.</param>
		/// <param name="numberOfResults">The number of results in the results container.</param>
		internal ExecutionResult (ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation.SequenceExceptionsHandler sequenceExceptionsHandler, int numberOfResults)
		{
			this._Results = new AsyncResultCollection (numberOfResults);
			this._ExceptionsHandler = sequenceExceptionsHandler;
		}


		/// <summary>
		///  The result of the execution for the first entry in the Request Identifiers collection.
		/// </summary>
		public AsyncResult Result
		{
			get
			{
				AsyncResult result = null;

				// the first result is stored in SequenceResult
				// other results are stored in MultipleResults
				if (_Results.Count > 0)
					result = _Results [0];

				return result;
			}
		}


		/// <summary>
		///  Returns the collection of the AsyncResult objects that are the results of the sequence function execution.
		/// </summary>
		public AsyncResultCollection MultipleResults
		{
			get { return _Results; }
		}


		/// <summary>
		///  The handler that holds the unhandled exceptions of the sequence function execution.
		/// </summary>
		public SequenceExceptionsHandler UnhandledExceptions
		{
			get { return _ExceptionsHandler; }
		}


		/// <summary>
		///  The flag that represents the success of the sequence function execution.
		/// </summary>
		public bool IsSuccessful()
		{
			// An empty result set counts as success unless an unhandled exception was recorded.
			bool success = true;

			foreach (AsyncResult result in _Results)
			{
				// Every result is evaluated, but one failed result makes the whole execution
				// unsuccessful.
				success = success && result.IsSuccessful();
			}

			success = success && (UnhandledExceptions.IsExceptionRaised() == false);

			return success;
		}
	}


	internal class NamespaceDoc {}
}
