using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;

using Fdt.Interfaces;

using ZenbeFen.DtmAdapter.Extensions;
using ZenbeFen.DtmAdapter.Types.Exceptions;
using ZenbeFen.DtmAdapter.Interfaces.DTM;


namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
	/// <summary>
	/// The execution engine
	/// </summary>
	internal sealed class ExecutionEngine : DtmAdapterServiceComponent, IDisposable, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry.ISyncCallExecution
	{
		#region Fields

		private GUIThreadExecution			_GUIThreadExecution;
		private ParkedThreadsManager		_ParkedThreadsManager;
		private OutgoingCallsManager		_OutgoingCallsManager;
		private ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ThreadModes _DefaultThreadMode;
		private ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit.ISyncCallExecution _OutgoingScheduler;
		private volatile bool				_IsStarted;
		private volatile bool				_WasStarted;
		private ExecutionEngineSynchronization	_SynchronizationHelper;
		private bool						_Disposed;
		private int							_GUIThreadId;
		private ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ErrorHandlerDelegate	_ErrorHandler;

		private RequiredAsyncCallExecutionClient _RequiredClient;
		private ProvidedAsyncCallExecutionServer _ProvidedServer;

		#endregion


		#region Properties

		/// <summary>
		/// gets a value indicating if the execution engine is started<br/>
		/// </summary>
		public bool IsStarted
		{
			get
			{
				return _IsStarted;
			}
		}


		/// <summary>
		/// Specifies, whether the execution engine was started, earlier.<br/>
		/// </summary>
		public bool WasStarted
		{
			get { return _WasStarted; }
		}
		#endregion


		#region Constructor/Destructor

		/// <summary>
		/// Initializes a new instance of an execution engine
		/// </summary>
		/// <param name="GUIThreadId">The id of the GUI thread</param>
		/// <param name="guiThreadExecutionProvider">The provider used to execute calls inside the GUI thread</param>
		/// <param name="outgoingScheduler">The outgoing scheduler that will executed the outgoing calls</param>
		/// <param name="errorHandler">The error handler to be called in case of an unexpected error</param>
		/// <param name="adapterEnvironment">The adapter environment</param>
		internal ExecutionEngine(int GUIThreadId, ISynchronizeInvoke guiThreadExecutionProvider, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit.ISyncCallExecution outgoingScheduler, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ErrorHandlerDelegate errorHandler, IDtmAdapterEnvironment adapterEnvironment)
			: base(adapterEnvironment)
		{
			DbC.RequireParameterNotNull(this, guiThreadExecutionProvider != null);
			DbC.RequireParameterNotNull(this, outgoingScheduler);
			DbC.RequireParameterNotNull(this, errorHandler);

			//the id of the GUI thread on which the FDT Host instance was instantiated
			_GUIThreadId = GUIThreadId;

			//set the default thread mode for incoming calls
			_DefaultThreadMode = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ThreadModes.GUIThread;

			_ErrorHandler = errorHandler;

			_ParkedThreadsManager = new ParkedThreadsManager(Env);
			_GUIThreadExecution = new GUIThreadExecution(Env, guiThreadExecutionProvider);
			_OutgoingCallsManager = new OutgoingCallsManager(Env, _ParkedThreadsManager, _GUIThreadExecution);
			_OutgoingScheduler = outgoingScheduler;
			_IsStarted = false;
			_WasStarted = false;
			_SynchronizationHelper = new ExecutionEngineSynchronization(Env);
			_RequiredClient = null;
			_ProvidedServer = null;
		}
		#endregion


		public ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit.IAsyncCallExecutionClient GetServiceClient()
		{
			// Each service endpoint may be created only once per engine. InitializeRequiredService
			// requires GetServiceClient to have been called first.
			DbC.Require(this, _RequiredClient == null, "Service client was initialized before.");

			_RequiredClient = new RequiredAsyncCallExecutionClient();

			return _RequiredClient;
		}

		public void InitializeRequiredService(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Exit.IAsyncCallExecutionServer server)
		{
			DbC.RequireParameterNotNull(this, server);
			DbC.Require(this, _RequiredClient != null, "Service client was not initialized before.");

			_RequiredClient.SetRequiredServer(server);
		}

		public ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry.IAsyncCallExecutionServer GetServiceServer(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry.IAsyncCallExecutionClient client)
		{
			DbC.Require(this, _ProvidedServer == null, "Service server was initialized before.");
			_ProvidedServer = new ProvidedAsyncCallExecutionServer(this, client);

			return _ProvidedServer;
		}


		#region Start/Stop

		/// <summary>
		/// Start the engine<br/>
		/// </summary>
		public void Start()
		{
			// Start runs inside the startup section so it cannot interleave with entering calls.
			// Both service endpoints must be created beforehand.
			_SynchronizationHelper.EnterStartup();

			DbC.Require(this, !_IsStarted, "Execution engine is already started.");
			DbC.RequireMemberNotNull(this, _RequiredClient);
			DbC.RequireParameterNotNull(this, _ProvidedServer);

			_IsStarted = true;
			_WasStarted = true;

			_SynchronizationHelper.ExitStartup();
		}


		/// <summary>
		/// Stop the execution engine<br/>
		/// </summary>
		public void Stop(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ICallContainer shutdownCall)
		{
			DbC.Require(this, _IsStarted, "Execution engine was not started.");

			// Stop requires a started engine, and the shutdown section receives the shutdown call.
			// Calls arriving after _IsStarted is cleared get default values.
			_SynchronizationHelper.EnterShutdown(shutdownCall);

			_IsStarted = false;

			_SynchronizationHelper.ExitShutdown();
		}
		#endregion

		#region IDisposable

		/// <summary>
		/// Disposes the object<br/>
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the object<br/>
		/// </summary>
		/// <param name="disposing"><b>true</b>, if <b>Dispose()</b> was called<br/><b>false</b>, if the GC dispose the instance</param>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!_Disposed)
				{
					// The engine must be stopped before it is disposed. Parked threads are closed
					// so none remains blocked.
					DbC.Require(this, !_IsStarted, "Execution engine is still running. Please stop this first.");

					_GUIThreadExecution.Dispose();
					_GUIThreadExecution = null;

					_ParkedThreadsManager.CloseAllThreads();
					_ParkedThreadsManager = null;

					_OutgoingCallsManager = null;
					_OutgoingScheduler = null;

					_RequiredClient = null;
					_ProvidedServer = null;

					//not dispose synchronization instance
				}
			}

			// The flag is set on every path, so later calls fail in CheckDisposedState.
			_Disposed = true;
		}

		/// <summary>
		/// Checks the disposed state of the object<br/>
		/// </summary>
		private void CheckDisposedState()
		{
			DbC.RequireNotDisposed(this, _Disposed);
		}
		#endregion

		#region Execute incoming Synchronized

		/// <summary>
		/// The execution function with transition handlling!<br/>
		/// </summary>
		/// <param name="syncCall">Information-Object of the FDT function to be executed</param>
		/// <returns>In case of; IFC: ResponseCode | else: result</returns>
		object ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.Entry.ISyncCallExecution.Execute(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer syncCall)
		{
			//If DTMHandling isn't started -> return default value
			if (!this.IsStarted)
			{
				// Before Start, or after Stop, calls are not executed. The caller gets the
				// container's default value, or null if the container is null.
				return syncCall == null ? null : syncCall.DefaultVaule;
			}

			// Acquire access to call
			_SynchronizationHelper.Enter(SynchronizationAccessPoints.EntryToSync, syncCall);

			// Execute call
			object result = ExecuteCall(syncCall.ExecutionMode, syncCall);

			// Return result
			_SynchronizationHelper.Exit(SynchronizationAccessPoints.EntryToSync, syncCall);
			return result;
		}
		#endregion


		#region Execute incoming Asynchronized

		internal void Execute(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> callIdentifier, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ICallContainer asyncCallContainer)
		{
			// Asynchronous calls bypass the started check used by synchronous calls. The call runs
			// under EntryToAsync access.
			DbC.Require(this, asyncCallContainer is ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer, "ExecutionEngine requires IAsyncCallContainer");
			// Acquire access to call
			_SynchronizationHelper.Enter(SynchronizationAccessPoints.EntryToAsync, asyncCallContainer);

			try
			{
				ExecuteCall(callIdentifier, asyncCallContainer as ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer);
			}
			finally
			{
				// Release access to call
				_SynchronizationHelper.Exit(SynchronizationAccessPoints.EntryToAsync, asyncCallContainer);
			}
		}


		#endregion


		#region private methods

		private void ExecuteCall(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestIdentifier, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer callContainer)
		{
			DbC.RequireParameterNotNull(this, callContainer);
			CheckDisposedState();

			//Log Call
			PerformCallLogging(requestIdentifier, callContainer);

			// Execute call
			ExecuteOutgoing(requestIdentifier, callContainer);
		}


		/// <summary>
		/// Executes a new incoming FDT call inside the execution engine.
		/// </summary>
		/// <param name="callContainer"></param>
		/// <param name="executionMode">Specifies, how to handle the incoming FDT call execution.</param>
		/// <returns>The FDT call result as <c>object</c> or <c>null</c>, if you do not know the result before.</returns>
		private object ExecuteCall(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes executionMode, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callContainer)
		{
			object result = null;

			DbC.RequireParameterNotNull(this, callContainer);
			CheckDisposedState();

			//Log Call
			PerformCallLogging(executionMode, callContainer);

			try
			{
				//initialize a new "success response" to be the result of the call, if no response result was written prior
				result = callContainer.DefaultVaule;

				// An unsupported mode or a call mode that is not allowed throws here. The catch
				// below reports it through the error handler instead of passing it on.
				CheckExecutionConditions(executionMode, callContainer);

				switch (executionMode)
				{
					case ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedParkedThreadManager:
						DbC.Assert(this, _IsStarted, typeof(ExecutionDisabledException), "Execution is not possible because the execution engine is not started.");

						// Execute incoming callback
						result = ExecuteWithParkedThreadManager(callContainer);

						break;

					case ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedDoEvents:
						DbC.Assert(this, _IsStarted, typeof(ExecutionDisabledException), "Execution is not possible because the execution engine is not started.");

						// Execute incoming callback
						result = ExecuteWithDoEvents(callContainer);

						break;

					default:
						DbC.Fail(this, "This execution mode is not supported");
						break;
				}
			}
			catch (System.Exception ex)
			{
				Exception eException;

				//Create new instance of exception using the appropriate class "exceptionInfo"
				if (ex is ExecutionDisabledException)
				{
					//For instances of type "ExecutionDisabledException" we want to create a instance of type "ExecutionDisabledException"
					eException = ex;
				}
				else
				{
					//For instances of type "Exception" we want to create a instance of type "HostException"
					eException = new ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.HostException("Function cannot be executed.", ex);
				}

				//Process exception
				ProcessException(eException, callContainer, (ex is ExecutionDisabledException) == false);
			}

			//Log result
			PerformExecutionResultLogging(result, callContainer);

			return result;
		}


		/// <summary>
		/// Eventhandling funtion in case of an exception<br/>
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="call">The call result informations object.</param>
		/// <param name="showMessageIfDefaultResultExist">Specifies, whether the user is informed when a default result exists.</param>
		/// <remarks>
		/// <para>This function will check the exception and inform the user<br/></para>
		/// </remarks>
		private void ProcessException(System.Exception ex, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ICallContainer call, bool showMessageIfDefaultResultExist)
		{
			// check input parameters
			DbC.RequireParameterNotNull(this, ex);
			DbC.RequireParameterNotNull(this, call);

			MethodBase targetMethod = ex.TargetSite;

			// A wrapping exception that was never thrown has no TargetSite, so the inner
			// exception's method is used instead.
			if (targetMethod == null && ex.InnerException != null)
			{
				targetMethod = ex.InnerException.TargetSite;
			}

			DbC.Assert(this, targetMethod != null, "Information about the method that has thrown the exception is missing.");

			if (call.DefaultVaule != null)
			{
				// Access is released around the error handler because the handler may show UI or
				// pump messages that re-enter the engine. A non-null default result means the
				// caller can still return normally, so the exception is not treated as terminal.
				_SynchronizationHelper.Exit(SynchronizationAccessPoints.EntryToSyncError, call, true);
				_ErrorHandler(targetMethod, ex, showMessageIfDefaultResultExist, false);
				_SynchronizationHelper.Enter(SynchronizationAccessPoints.EntryToSyncError, call);
			}
			else
			{
				// When "default result" is null, there is no chance to get back gracefully.
				_SynchronizationHelper.Exit(SynchronizationAccessPoints.RethrowException, call, true);
				_ErrorHandler(targetMethod, ex, true, true);
				_SynchronizationHelper.Enter(SynchronizationAccessPoints.RethrowException, call);
			}
		}



		private void PerformCallLogging(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer callContainer)
		{
		}


		/// <summary>
		/// Log the entry into the execution engine with the given parameters.<br/>
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="callContainer"></param>
		private void PerformCallLogging(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes mode, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callContainer)
		{
			const string arrow = " -->> ";

			if (Log.IsEnabledFor.Info(Logger))
			{
				ExtendedLazyString eslInformation;
				//ArrayList to store the ExtendedLazyString's
				ArrayList alInformation = new ArrayList();

				string callId = callContainer.CallIdentifier.ToString();

				//build the log message depending on the call type
				eslInformation = new ExtendedLazyString(false, "================ Execution engine call ======================");
				alInformation.Add(eslInformation);

				switch (mode)
				{
					case ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedParkedThreadManager:
					case ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedDoEvents:
						eslInformation = new ExtendedLazyString(false, arrow, callContainer.ToString(), ", ", callId);
						alInformation.Add(eslInformation);
						eslInformation = new ExtendedLazyString(true, "========================================================");
						alInformation.Add(eslInformation);
						eslInformation = new ExtendedLazyString(true, "FDTIncoming");
						alInformation.Add(eslInformation);
						break;

					case ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.Outgoing:
						eslInformation = new ExtendedLazyString(false, arrow, callContainer.ToString(), ", ", callId);
						alInformation.Add(eslInformation);
						eslInformation = new ExtendedLazyString(true, "========================================================");
						alInformation.Add(eslInformation);
						eslInformation = new ExtendedLazyString(true, "Outgoing");
						alInformation.Add(eslInformation);
						break;

					default:
						DbC.Fail(this, "Execution mode is not supported");
						break;
				}
				eslInformation = new ExtendedLazyString(true, "ThreadModes: ", mode.ToString());
				alInformation.Add(eslInformation);
				callId += ": ";
				eslInformation = new ExtendedLazyString(true, "========================================================");
				alInformation.Add(eslInformation);

				eslInformation = new ExtendedLazyString(true, callId, "Execute function: ", callContainer.ToString());
				alInformation.Add(eslInformation);

				PerformLogging((ExtendedLazyString[])alInformation.ToArray(typeof(ExtendedLazyString)), true);
			}
		}


		/// <summary>
		/// Does the logging with the handed over values.
		/// </summary>
		/// <param name="strings"></param>
		/// <param name="isFDTCall">Specifies, whether the calls are FDT calls or not.</param>
		private void PerformLogging(ExtendedLazyString[] strings, bool isFDTCall)
		{
			if (Logger != null && Logger.IsLogInfoEnabled == true)
			{
				foreach (ExtendedLazyString eslLogInformation in strings)
				{
					// Lines from FDT calls go to Info or Trace according to their IsTrace flag.
					// Other lines always go to Trace.
					if (isFDTCall)
					{
						if (eslLogInformation.IsTrace)
						{
							Log.Trace(this, eslLogInformation.ToString());
						}
						else
						{
							Log.Info(this, eslLogInformation.ToString());
						}
					}
					else
					{
						Log.Trace(this, eslLogInformation.ToString());
					}
				}
			}
		}


		/// <summary>
		/// Log the result of the execution of the execution engine with the given parameters.<br/>
		/// </summary>
		/// <param name="executionResult"></param>
		/// <param name="callContainer"></param>
		private void PerformExecutionResultLogging(object executionResult, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ICallContainer callContainer)
		{
			if (Logger != null && Logger.IsLogInfoEnabled == true)
			{
				const string arrow = " <<-- ";
				string header = arrow + callContainer.ToString() + ": ";

				// Return Value: 
				if (executionResult == null)
				{
					// For an asynchronous container a null result means the answer will come later
					// through FinalizeExecution.
					if (callContainer is ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer)
					{
						Log.Info(this, header + "Execution finished with result: <null>");
					}
					else
					{
						Log.Info(this, header + "Execution continues asynchronously ...");
					}
				}
				else
				{
					Log.Info(this, header + "Execution finished with result: " + Convert.ToString(executionResult));
				}
			}
		}


		/// <summary>
		/// Checks the preconditions to execute the function (e.g. execution mode)
		/// </summary>
		/// <param name="executionMode">execution mode</param>
		/// <param name="callContainer">call informations</param>
		/// <remarks>
		/// <para><b>Possible Exceptions (general description):</b><br/></para>
		/// <list type="table">
		/// <listheader>
		///		<term>Exception</term><description>Reason</description>
		/// </listheader>
		/// <item>
		///		<term><see cref="ExecutionEngineException">ExecutionEngineException</see></term>
		///		<description><items:l><i>This execution mode is not supported</i></items:l></description>
		/// </item>
		/// <item>
		///		<term><see cref="ExecutionEngineException">ExecutionEngineException</see></term>
		///		<description><items:l><i>Call is not executable under given execution mode</i></items:l></description>
		/// </item>
		/// </list>
		/// </remarks>
		private void CheckExecutionConditions(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes executionMode, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callContainer)
		{
			bool bExecutionAllowed = false;

			switch (executionMode)
			{
				// Both incoming modes accept every call: the mask takes NestedSynchronous alone and
				// the other two flags are ORed on, so the test is always true and the purely
				// Asynchronous calls that FDT12Host sends pass too.
				case ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedParkedThreadManager:
					//### Incoming with function exchange
					if ((callContainer.CallMode & ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.NestedSynchronous |
					                               ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.NestedAsynchronous |
					                               ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.Synchronous) > 0)
					{
						bExecutionAllowed = true;
					}
					break;

				case ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.IncomingUsedDoEvents:
					//### Incoming usual way
					if ((callContainer.CallMode & ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.NestedSynchronous |
					                               ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.NestedAsynchronous |
					                               ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.Synchronous) > 0)
					{
						bExecutionAllowed = true;
					}
					break;
					
				// Outgoing falls through into default, so it fails here even though it has its own
				// case label.
				case ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ExecutionModes.Outgoing:
					//### Outgoing is not supported
				default:
					DbC.Fail(this, "This execution mode is not supported");
					break;
			}

			if (bExecutionAllowed == false)
			{
				DbC.Fail(this, typeof(ExecutionEngineException), "The call is not allowed together with specified execution mode:" + callContainer.ToString());
			}
		}

		/// <summary>
		/// Executes a FDT-Function process<br/>
		/// </summary>
		/// <param name="callContainter">The call informations.</param>
		/// <returns>The return value of the execution</returns>
		/// <remarks>
		/// <para><b>Possible Exceptions (general description):</b><br/></para>
		/// <list type="table">
		/// <listheader>
		///		<term>Exception</term><description>Reason</description>
		/// </listheader>
		/// <item>
		///		<term><see cref="DbCAssertEqualException">DbCAssertEqualException</see></term>
		///		<description><items:l><i>Nested call must not be executed with this execution mode</i></items:l></description>
		/// </item>
		/// </list>
		/// </remarks>
		private object ExecuteWithDoEvents(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callContainter)
		{
			// A nested synchronous call must not run inside the DoEvents loop. It is only allowed
			// in parked-thread mode.
			DbC.Ensure(this, (callContainter.CallMode & ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.NestedSynchronous) != ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.NestedSynchronous, "Nested call must not be processed with DoEvent()!");

			object asyncOperationResult;
			if (CanPerformAsynchronous(callContainter))
			{
				//=================================
				//===== Execute Asynchronous ======
				//=================================
				asyncOperationResult = PerformAsynchronousCall(callContainter);
			}
			else
			{
				//=================================
				//====== Execute Synchronous ======
				//=================================
				asyncOperationResult = PerformSynchronousCallWithDoEvents(callContainter);
			}

			return asyncOperationResult;
		}


		/// <summary>
		/// Executes a FDT-Function process<br/>
		/// </summary>
		/// <param name="callContainer">The call informations.</param>
		/// <returns>The return value of the execution</returns>
		private object ExecuteWithParkedThreadManager(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callContainer)
		{
			object asyncOperationResult;
			if (CanPerformAsynchronous(callContainer))
			{
				//=================================
				//===== Execute Asynchronous ======
				//=================================
				asyncOperationResult = PerformAsynchronousCall(callContainer);
			}
			else
			{
				//=================================
				//====== Execute Synchronous ======
				//=================================
				asyncOperationResult = PerformSynchronousCallWithParkedThreadManager(callContainer);
			}

			return asyncOperationResult;
		}


		/// <summary>
		/// Control, whether an asynchronous abort is nessessary or not. 
		/// </summary>
		/// <param name="callContainer"></param>
		/// <returns></returns>
		private bool CanPerformAsynchronous(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ICallContainer callContainer)
		{
			// True only when the Asynchronous flag is set and ReturnValueRequired is clear. For
			// example, Asynchronous|ReturnValueRequired gives false, so the caller waits for the
			// real value.
			return (
			       ((callContainer.CallMode & ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.Asynchronous) == ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.Asynchronous) &&
					!((callContainer.CallMode & ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.ReturnValueRequired) == ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.CallModes.ReturnValueRequired)
				   );
		}


		/// <summary>
		/// Handles all asynchronous incoming calls<br/>
		/// </summary>
		/// <param name="callContainer"></param>
		/// <returns></returns>
		private object PerformAsynchronousCall(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callContainer)
		{
			// The caller gets the default value at once. No parked thread is passed, so the
			// dispatched operation's result is never read back.
			object result = FinishAsynchronousCall(callContainer);

			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.SequenceContext context = new ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.SequenceContext();

			Sequence_SendOverExecutionGateway(context, callContainer, null);

			return result;
		}


		/// <summary>
		/// Handles synchronous incoming calls using a parked thread<br/>
		/// </summary>
		/// <param name="callRuntimeInformation"></param>
		/// <returns></returns>
		private object PerformSynchronousCallWithParkedThreadManager(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callRuntimeInformation)
		{
			object result;

			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.SequenceContext context = new ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.SequenceContext();
			ParkedThread parkedThread = new ParkedThread(context.RequestIdentifier, _GUIThreadId, callRuntimeInformation);

			// The thread is parked before the call is dispatched, so outgoing calls and the
			// completion that the dispatch triggers can find it by request identifier.
			_ParkedThreadsManager.ParkThread(parkedThread);

			// Check for "direct" execution
			if (parkedThread.IsGUIThread())
			{
				// Access is released while the GUI thread drains its pending calls, because those
				// calls enter the engine themselves.
				_SynchronizationHelper.Exit(SynchronizationAccessPoints.PerformSyncViaGUIApp, parkedThread.CallRuntimeInformation, true);
				// Execute directly, if GUI thread on that the execution engine was instantiated. Otherwise,
				// PropertyValueSet would not be able to get processed.
				_GUIThreadExecution.ProcessPendingCalls();
				_SynchronizationHelper.Enter(SynchronizationAccessPoints.PerformSyncViaGUIApp, parkedThread.CallRuntimeInformation);
			}


			// Dispatch call.
			Sequence_SendOverExecutionGateway(context, callRuntimeInformation, parkedThread);

			// Wait for interruption of parked thread.
			WaitForParkedThread(parkedThread);

			// The continuation always sets Result before Finished, in both the success and the
			// failure path, so a null here means the wait ended some other way.
			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract.DbC.Assert(this, parkedThread.ExecutionResult.Result != null, "Execution result was not set");

			if (!parkedThread.ExecutionResult.Result.IsSuccess())
			{
				// A failed result is thrown as the BrinoLinException itself and is then wrapped by
				// the catch in ExecuteCall.
				throw parkedThread.ExecutionResult.Result;
			}
			else
			{
					result = parkedThread.ExecutionResult.ResponseValue;
			}

			return result;
		}


		/// <summary>
		/// Handles synchronous incoming calls using DoEvents<br/>
		/// </summary>
		/// <param name="callContainer"></param>
		/// <returns></returns>
		private object PerformSynchronousCallWithDoEvents(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callContainer)
		{
			object result;

			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.SequenceContext context = new ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.SequenceContext();
			ParkedThread parkedThread = new ParkedThread(context.RequestIdentifier, _GUIThreadId, callContainer);

			// Dispatch call.
			Sequence_SendOverExecutionGateway(context, callContainer, parkedThread);

			// Access stays released for the whole DoEvents loop, because messages pumped there can
			// start further engine calls. It is taken back before the result is read.
			_SynchronizationHelper.Exit(SynchronizationAccessPoints.PerformSyncViaGUIThead, callContainer, true);
			//Loop to retard method execution until result is set
			int i = 0;
			Log.Debug(this, "Start DoEvents() Looping");
			do
			{
				i++;
				//Do Events at least once
				Application.DoEvents();

				//More Retardation
				System.Threading.Thread.Sleep(10);
			}
			while (parkedThread.ExecutionResult.IsFinished() == false);
			Log.Debug(this, "End DoEvents() after " + i.ToString() + " Loops.");

			_SynchronizationHelper.Enter(SynchronizationAccessPoints.PerformSyncViaGUIThead, callContainer);

			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract.DbC.Assert(this, parkedThread.ExecutionResult.Result != null, "Execution result was not set");

			if (!parkedThread.ExecutionResult.Result.IsSuccess())
			{
				throw parkedThread.ExecutionResult.Result;
			}
			else
			{
					result = parkedThread.ExecutionResult.ResponseValue;
			}

			return result;
		}


		private void Sequence_SendOverExecutionGateway(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.SequenceContext context, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callRuntimeInformation, ParkedThread parkedThread)
		{
			Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation dtmOperation = StartManual<object>(callRuntimeInformation.ToOperationName(), Core.ExG.Host.IncomingFdtCalls,
				delegate(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> operationContext)
				{
					// ### Hand over the incoming FDT call ###
					_RequiredClient.Server.ExecuteRequest(operationContext, callRuntimeInformation);
				},
				null, null, null, null, null, false);

			// ### Incoming FDT call ###
			dtmOperation.ContinueWith(delegate(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation previous, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperationContext current)
				{
					// ### FDT does respond on hand over ###
					context.SetSequenceResult(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException.Success, new object[0]);

					// ### Parked Thread ? ###
					if (parkedThread != null)
					{
						try
						{
							// ### Result of dispatched call ? ###
							object result = ((Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.DtmOperation<object>)previous).GetResult();

							// ### Signal waiting thread ###
							parkedThread.ExecutionResult.ResponseValue = result;
							// This is the Success code set just above, so a returned result always
							// reads as success.
							parkedThread.ExecutionResult.Result = context.ExecutionResult.Result.ResponseCode;
						}
						catch (Exception ex)
						{
							// ### Signal waiting thread that an exception occurred ###
							parkedThread.ExecutionResult.ResponseValue = null;
							parkedThread.ExecutionResult.Result = new ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.ExceptionClassification.Fatal, ex.Message, ex);
							// Interrupting with FatalError wakes a thread blocked in
							// WaitForInterruption. WaitForParkedThread then replaces the result
							// with an FDTException.
							parkedThread.ExecutionResult.Interrupt(ExecutionInterruptionReason.FatalError);
						}
						finally
						{
							// Finished runs in finally so the waiting thread is released whether
							// or not GetResult threw.
							parkedThread.Finished();
						}
					}
				}
			);
		}

		private object FinishAsynchronousCall(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ISyncCallContainer callContainer)
		{
			object result;

			string callId = callContainer.ToString();
			result = callContainer.DefaultVaule;

			if (Log.IsEnabledFor.Trace(Logger))
			{
				if (result != null)
				{
					Log.Trace(this, string.Format("{0}Finish asynchronous request with \"{1}\"(AR)", callId, result.ToString()));
				}
				else
				{
					Log.Trace(this, callId + "Finish asynchronous call (AC, AN)");
				}
			}
			return result;

		}


		/// <summary>
		/// Wait for parked thread to be resumed and get work done.
		/// </summary>
		/// <param name="parkedThread"></param>
		private void WaitForParkedThread(ParkedThread parkedThread)
		{
			bool bContinueTask = false;
			string callId = parkedThread.CallRuntimeInformation.CallIdentifier.ToString();

			//**Logging**
			Log.Trace(this, callId + ": Enter wait for parked thread");


			DateTime lastTryToUseGui = DateTime.Now;
			TimeSpan timeSpanOneSeconds = TimeSpan.FromSeconds(30);

			while (!bContinueTask)
			{
				//--- determine outgoing calls ---
				_OutgoingCallsManager.ExecuteOutgoingCalls();

				//--- Has an outgoing call happend ---
				if (!parkedThread.IsOutgoingCallActive())
				{
					// Access is released before blocking so other threads can enter the engine and
					// post the outgoing calls or the result that will interrupt this wait. It is
					// reacquired before the parked thread's state is read again.
					_SynchronizationHelper.Exit(SynchronizationAccessPoints.SyncWaitForOutgoingCall, parkedThread.CallRuntimeInformation, true);

					//--- Wait for interruption ---
					parkedThread.WaitForInterruption();

					_SynchronizationHelper.Enter(SynchronizationAccessPoints.SyncWaitForOutgoingCall, parkedThread.CallRuntimeInformation);
				}

				// Result of FDT call was set 
				if (parkedThread.ExecutionResult.IsFinished())
				{
					// The thread is unparked once its result is finished, so it no longer receives
					// outgoing calls.
					_ParkedThreadsManager.UnparkThread(parkedThread.RequestIdentifier);
					bContinueTask = true;
				}

				// A fatal error also ends the wait and overwrites any result with a generic
				// FDTException, which the caller then throws.
				if (parkedThread.ExecutionResult.IsFatalError())
				{
					// Check whether interruption reason is "Fatal Error".
					// If this is the case, end this thread.
					bContinueTask = true;
					parkedThread.ExecutionResult.Result = new ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.FDTException("Fatal error detected. Call execution cannot be continued.");
				}

				// outgoing call happened (e.g. GetDataType)
				if (parkedThread.IsOutgoingCallActive())
				{
					// Access is released while the parked thread runs the outgoing call, because
					// that call can re-enter the engine. Holding it here would block the re-entry.
					_SynchronizationHelper.Exit(SynchronizationAccessPoints.SyncResumeParkedThread, parkedThread.CallRuntimeInformation, true);

					parkedThread.ExecuteOutgoingCall();

					_SynchronizationHelper.Enter(SynchronizationAccessPoints.SyncResumeParkedThread, parkedThread.CallRuntimeInformation);

					// Resume parked thread
					parkedThread.EndOutgoingCall();
				}

				// ### Give GUI the chance to do something very useful ###
				if (parkedThread.IsGUIThread())
				{
					ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.CallRuntimeInformation cri = parkedThread.CallRuntimeInformation as ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.CallRuntimeInformation;
					// Extra message pumping is limited to the GUI thread handling a
					// SetCommunication request, and only once more than 30 seconds have passed
					// since lastTryToUseGui.
					if (cri != null && cri.DTMStateMachineSignal == ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.FDTSignals.IDtm.SetCommunication.Request && DateTime.Now - lastTryToUseGui > timeSpanOneSeconds)
					{
						Application.DoEvents();
					}
				}
				Log.Trace(this, callId + ": End wait for parked thread");
			}

			//--- last outgoing call processing ---
			_OutgoingCallsManager.ExecuteOutgoingCalls();
		}

		private void ExecuteOutgoing(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> requestId, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer requestContainer)
		{
			bool directReturn = false;

			// ### Check whether nested call is permitted ###
			if (requestContainer.NestedHandle != null && !CanPerformNestedCall(requestContainer))
			{
				object result = requestContainer.DefaultVaule;
				ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException executionInfo = new ForbiddenNestedCallException("Forbidden nested call: " + requestContainer.ToString());

				FinalizeExecution(requestId, requestContainer, result, executionInfo);
				directReturn = true;
			}

			if (!directReturn)
			{
				// Get back to main procedure, immediateley
				if (CanPerformAsynchronous(requestContainer))
				{
					// A fire-and-forget call is answered with its default value and Success before
					// it is queued, so the driver is not held up. The real execution still happens
					// later in ExecutionCallback.
					object result = requestContainer.DefaultVaule;
					ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException executionInfo = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException.Success;

					FinalizeExecution(requestId, requestContainer, result, executionInfo);
				}

				//--- Enqueue outgoing call ---
				WaitCallback callback = new WaitCallback(ExecutionCallback);
				ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ThreadModes mode = this.getAsynchronousMode(requestContainer);
				OutgoingCall outgoingCall = new OutgoingCall(callback, mode, requestId, requestContainer);

				// The call is appended and the queue is processed at once. Whether it actually
				// runs now or later depends on its thread mode and the OutgoingCallsManager.
				_OutgoingCallsManager.Append(outgoingCall);
				_OutgoingCallsManager.ExecuteOutgoingCalls();
			}
		}

		private bool CanPerformNestedCall(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.ICallContainer call)
		{
			return _OutgoingCallsManager.CanPerformNestedCall(call);
		}


		/// <summary>
		/// Determines the <see cref="ThreadModes">ThreadMode</see> for this asynchronous call.
		/// </summary>
		/// <param name="callContainer">The call container for the asynchronous call.</param>
		/// <returns>The thread mode for that call.</returns>
		private ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ThreadModes getAsynchronousMode(ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer callContainer)
		{
			// By default the container specified thread mode is used.
			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ThreadModes tmResult = callContainer.ThreadMode;

			// But if this ThreadMode is "default" the host specifies the ThreadMode
			if (tmResult == ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types.ThreadModes.Default)
			{
				// The constructor sets the host default to GUIThread, so calls that say Default
				// run as GUI-thread calls.
				tmResult = _DefaultThreadMode;
			}
			return tmResult;
		}


		private void ExecutionCallback(object executionParameters)
		{
			// The field is copied into a local first because a callback finishing after Dispose
			// sets _SynchronizationHelper to null; a callback that starts after that returns
			// without touching the call.
			ExecutionEngineSynchronization synchronization = _SynchronizationHelper;
			
			if (synchronization == null)
			{
				return;
			}

			OutgoingCall call = executionParameters as OutgoingCall;
			synchronization.Enter(SynchronizationAccessPoints.AsyncOutgoingCall, call.CallContainer);

			object returnValue = null;
			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException executionInfo = ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException.Success;
			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer callContainer = call.CallContainer;
			string callId = call.CallIdentifier.ToString();

			if (Log.IsEnabledFor.Info(Logger))
			{
				Log.Info(this, callId + ": Executing of asynchronous call from GUI thread or from ThreadPool: " + callContainer.ToString());
			}

			// The scheduler call runs outside engine access so that nested calls from the host can
			// enter while it executes.
			synchronization.Exit(SynchronizationAccessPoints.AsyncOutgoingCall, call.CallContainer, true);

			try
			{
				returnValue = _OutgoingScheduler.Execute(callContainer);

				if (Log.IsEnabledFor.Info(Logger))
				{
					// Success logging
					if (returnValue != null)
					{
						Log.Info(this, callId + ": Finished execution of call \"" + callContainer.ToString() + "\" with result: " + returnValue.ToString());
					}
					else
					{
						Log.Info(this, callId + ": Finished asynchronous execution of call \"" + callContainer.ToString() + "\" with result: <void>");
					}
				}
			}
			catch (Exception e)
			{
				string call_log = callContainer.ToString();
				// The error handler is told neither to show a message nor to rethrow, because
				// nothing is waiting on this thread.
				Log.Error(this, "ExecutionCallback: ExecutionCallback: Asynchronous call failed with ", e);
				Log.Error(this, "Call '" + call_log + "'");
				executionInfo = new ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.HostException("Asynchronous call " + call_log + " finished with exception.", e);
				_ErrorHandler(System.Reflection.MethodInfo.GetCurrentMethod(), executionInfo, false, false);
				// On failure the caller still receives the container's default value, together
				// with the HostException as execution info.
				returnValue = call.CallContainer.DefaultVaule;
			}
			finally
			{
				// Result delivery is serialized under its own access point. It is always released
				// at the end of the finally block, even if finalizing fails.
				synchronization.Enter(SynchronizationAccessPoints.AsyncOutgoingCallResult, call.CallContainer);

				try
				{
					//If the call cannot be executed asynchronously the execution has to be finalized, otherwise the events will return the default values that were never overwritten
					if (!CanPerformAsynchronous(callContainer))
					{
						//this is the workaround to finalize the OutgoingCall for a removed synchronized event -> process the event asynchronous
						FinalizeExecution(call.CallIdentifier, callContainer, returnValue, executionInfo);
					}

					//Log this
					Log.Trace(this, callId + ": Execution of asynchronous call finished.");
				}
				catch (Exception e)
				{
					string call_log = callContainer.ToString();
					Log.Error(this, "ExecutionCallback: Asynchronous call failed with ", e);
					Log.Error(this, "Call '" + call_log + "'");
					Exception ew = new ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.HostException("Asynchronous call " + call_log + " finished with exception.", e);

					synchronization.Exit(SynchronizationAccessPoints.AsyncOutgoingCallResultError, call.CallContainer, true);
					_ErrorHandler(System.Reflection.MethodInfo.GetCurrentMethod(), ew, false, false);
					synchronization.Enter(SynchronizationAccessPoints.AsyncOutgoingCallResultError, call.CallContainer);
				}

				synchronization.Exit(SynchronizationAccessPoints.AsyncOutgoingCallResult, call.CallContainer);

				// Dispose leaves the synchronization helper alive, because queued outgoing
				// callbacks still enter and exit it after the engine is disposed. The callback
				// that runs after disposal disposes it and clears the field, so any later callback
				// returns early at the null check.
				if (_Disposed)
				{
					synchronization.Dispose();
					_SynchronizationHelper = null;
				}
			}
		}

		private void FinalizeExecution(Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.ManualDtmOperation<object> callIdentifier, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer call, object result, ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.BrinoLinException exceptionInfo)
		{
			ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Interfaces.IAsyncCallContainer responseContainer;

			// ### Create response ###
			if (result != null)
			{
				responseContainer = call.CreateResponse(new object[] { result });
			}
			else
			{
				responseContainer = call.CreateResponse(new object[] { });
			}

			// ### Send response ###
			if (_ProvidedServer != null)
			{
				_ProvidedServer.Client.ExecuteResponse(callIdentifier, exceptionInfo, responseContainer);
			}
		}
		#endregion
	}
}
