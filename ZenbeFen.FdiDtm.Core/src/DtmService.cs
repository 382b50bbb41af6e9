using System;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.FdiDtm.Core.Extensions;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>
    /// Base class for all DTM services.
    /// </summary>
    /// <remarks>Cross-thread member access is considered.</remarks>
    public abstract class DtmService : IDtmService
    {
        /// <summary>
        /// Null until an environment is passed in or assigned through ServiceEnv, and set back to
        /// null by Release; every member that reads it guards with the null-conditional operator
        /// except AsyncOperationNameFormatInitializer and the Start methods.
        /// </summary>
        private IDtmServiceEnvironment _Env;
        /// <summary>
        /// Lazy so the format is built on first use, after the environment has been supplied; built
        /// in the constructor it would read _Env while it may still be null. Lazy's default mode
        /// lets only one thread run the initializer.
        /// </summary>
        private Lazy<string> _AsyncOperationNameFormat;

        #region Constructor

        /// <summary>
        /// The environment is optional here so a derived type can assign ServiceEnv later; until
        /// then name creation falls back to a counter of 0 and the default format.
        /// </summary>
        internal DtmService(IDtmServiceEnvironment environment = null)
        {
            _Env = environment;
            _AsyncOperationNameFormat = new Lazy<string>(AsyncOperationNameFormatInitializer);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting this replaces the environment but not a format that was already built, so
        /// operation names keep the old instance id and system tag.
        /// </summary>
        internal IDtmServiceEnvironment ServiceEnv { get => _Env; set => _Env = value; }
        
        /// <inheritdoc/>
        public IServiceContainer IoC => _Env?.IoC;
        /// <inheritdoc/>
        public IDtmLogger Logger => _Env?.Logger ?? new NullLogger();
        /// <summary>
        /// Null when there is no environment or the environment has no localizer.
        /// </summary>
        internal ILocalizer Alize => _Env?.Localizer;

        #endregion

        #region Public methods

        /// <inheritdoc/>
        public virtual void Release()
        {
            // After Release every environment-backed property returns null, Logger returns a fresh
            // NullLogger, and CreateAsyncOperationName falls back to id 0 with the default format.
            _Env = null;
            // Dropping the Lazy makes later names use the default format instead of building one
            // from a released environment.
            _AsyncOperationNameFormat = null;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Calls the operation cancellation delegate and ignores or logs the occurred exceptions.
        /// </summary>
        /// <param name="operationName">Name of the operation to log.</param>
        /// <param name="cancelAction"><see cref="IDtmOperationController.Cancel"/> or any other action with potentially exceptional behavior.</param>
        protected void IgnoreAndLogCancelException(string operationName, Action cancelAction)
        {
            // Cancellation failures must not reach the caller; they become warnings only.
            try
            {
                cancelAction();
            }
            catch (Exception exception)
            {
                // Logger never returns null, so the null-conditional here has no effect.
                Logger?.LogWarning(this, exception, $"### [CANCEL] Failed to cancel the '{operationName}' operation.");
            }
        }

        /// <summary>
        /// Gets the central operation manager keeping track of the DTM operations.
        /// </summary>
        protected IDtmOperationController AsyncOperation => _Env?.AsyncOperation;
        
        /// <summary>
        /// Creates a unique DTM operation name.
        /// </summary>
        /// <param name="name">Name or prefix of the operation.</param>
        /// <param name="group">The operation execution group.</param>
        /// <returns>Unique name for the DTM operation.</returns>
        protected string CreateAsyncOperationName(string name, DtmOperationExecutionGroup group)
        {
            // Placeholder label used when no group is passed; the Start methods still read
            // group.Name later, so a null group fails there.
            string groupLabel = "[UnknownGroup]";
            if (group != null)
            {
                groupLabel = group.Name;
            }
            // Id is 0 when there is no environment, so names created without one are not unique.
            var dtmOperationId = _Env?.NewAsyncOperationId() ?? 0;
            // Default format, used after Release, gives for example "Read-0-[UnknownGroup]".
            var format = (_Env != null ? _AsyncOperationNameFormat?.Value : null) ?? "{0}-{1}-{2}";
            // With the derived format, name "Read", id 7 and group "Comm" on a service named
            // MyService give "Read-7-MyService-Comm-DTM[<instance id>]-SysTag[<guid>]".
            return string.Format(format, name, dtmOperationId, groupLabel);
        }
        /// <summary>
        /// Initializes the basis for deriving <see cref="DtmOperation"/>.<see cref="DtmOperation.Name"/>.
        /// </summary>
        /// <returns>
        /// Format with three placeholders: {0} is the operation name, {1} is a unique identifier, {2} is the execution group label.
        /// </returns>
        protected virtual string AsyncOperationNameFormatInitializer()
        {
            // Doubled braces keep {0}, {1} and {2} as placeholders for string.Format, while the
            // type name, instance id and system tag are fixed now. Runs on first use, so _Env must
            // already be set or this throws.
            return $"{{0}}-{{1}}-{GetType().Name}-{{2}}-DTM[{_Env.InstanceId}]-SysTag[{_Env.DtmSystemTag}]";
        }

        /// <summary>
        /// Wraps <paramref name="action"/> into an uncancelable asynchronous operation, then starts it in the requested thread group with immediate pre-scheduling.
        /// </summary>
        /// <param name="name">Arbitrary name of the operation. Unique storage ID will be appended to the end of name.</param>
        /// <param name="group">Execution group. One of the dedicated groups, preferable from the current DTM service.</param>
        /// <param name="action">Returns results to the async. callback (if one is supplied) in case of normal execution, otherwise information errors are written to the event log.</param>
        /// <param name="asyncCallback">Optional, called upon normal and exceptional completion.</param>
        /// <param name="asyncState">Optional value to pass to the asyncCallback handler.</param>
        /// <param name="preSchedule">Optional.</param>
        /// <param name="threadType">Optional. Use <see cref="DtmOperationThreadType.Any"/> when operation result doesn't depend on the thread-specific variables or state.</param>
        /// <param name="executionType">Optional, overrides the <paramref name="group"/>'s <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</param>
        /// <returns>Uncancelable invokable object. It is returned by this method when pre-scheduling is complete.</returns>
        public DtmOperation Start(string name, DtmOperationExecutionGroup group, Action<DtmOperationContext> action, AsyncCallback asyncCallback = null, object asyncState = null, Action<DtmOperation> preSchedule = null, DtmOperationThreadType? threadType = null, DtmOperationExecutionType? executionType = null)
        {
            // Names are built before the group is read, so a null group passes here and fails on
            // the next line.
            var asyncOperationName = CreateAsyncOperationName(name, group);

            // An explicit argument overrides the group's setting; null means the group's value is
            // used.
            var type = executionType ?? group.ExecutionType;
            var dtmOperationThreadType = threadType ?? group.ThreadType;

            // preSchedule must see the operation before the controller does, so it runs between
            // construction and Start.
            var dtmOperation = new DtmOperation(asyncOperationName, action, asyncCallback, asyncState);
            if (preSchedule != null)
            {
                try
                {
                    preSchedule.Invoke(dtmOperation);
                }
                catch (Exception pex)
                {
                    // A failing preSchedule is logged and the operation still starts; the caller
                    // never sees that exception.
                    Logger.LogError(this, pex, "The 'preSchedule' action of operation '{0}' failed. The operation will be scheduled and executed, but errors or deadlock is possible.", asyncOperationName);
                }
            }

            // The operation is registered by group name only, so two groups with the same name
            // share one queue in the controller.
            AsyncOperation.Start(group.Name, dtmOperation, type, dtmOperationThreadType);
            // The operation may already be running or finished by the time the caller gets it.
            return dtmOperation;
        }

        /// <summary>
        /// Wraps <paramref name="action"/> into a cancelable asynchronous operation, then starts it in the requested thread group with immediate pre-scheduling.
        /// </summary>
        /// <param name="name">Arbitrary name of the operation. Unique storage ID will be appended to the end of name.</param>
        /// <param name="group">Execution group. One of the dedicated groups, preferable from the current DTM service.</param>
        /// <param name="action">Returns results to the async. callback (if one is supplied) in case of normal execution, otherwise information errors are written to the event log.</param>
        /// <param name="asyncCallback">Optional, called upon normal and exceptional completion.</param>
        /// <param name="asyncState">Optional value to pass to the asyncCallback handler.</param>
        /// <param name="preSchedule">Optional.</param>
        /// <param name="threadType">Optional. Use <see cref="DtmOperationThreadType.Any"/> when operation result doesn't depend on the thread-specific variables or state.</param>
        /// <param name="executionType">Optional, overrides the <paramref name="group"/>'s <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</param>
        /// <returns>Cancelable invokable object. It is returned by this method when pre-scheduling is complete.</returns>
        public DtmOperation Start(string name, DtmOperationExecutionGroup group, Action<DtmOperationContext, DtmOperationCancellationToken> action, AsyncCallback asyncCallback = null, object asyncState = null, Action<DtmOperation> preSchedule = null, DtmOperationThreadType? threadType = null, DtmOperationExecutionType? executionType = null)
        {
            var asyncOperationName = CreateAsyncOperationName(name, group);

            var type = executionType ?? group.ExecutionType;
            var dtmOperationThreadType = threadType ?? group.ThreadType;

            // Same steps as the uncancelable overload; only the delegate shape differs, and it
            // receives a cancellation token.
            var dtmOperation = new DtmOperation(asyncOperationName, action, asyncCallback, asyncState);
            if (preSchedule != null)
            {
                try
                {
                    preSchedule.Invoke(dtmOperation);
                }
                catch (Exception pex)
                {
                    Logger.LogError(this, pex, "The 'preSchedule' action of operation '{0}' failed. The operation will be scheduled and executed, but errors or deadlock is possible.", asyncOperationName);
                }
            }

            AsyncOperation.Start(group.Name, dtmOperation, type, dtmOperationThreadType);
            return dtmOperation;
        }

        /// <summary>
        /// Wraps <paramref name="function"/> into an uncancelable asynchronous operation, then starts it in the requested thread group with immediate pre-scheduling.
        /// </summary>
        /// <param name="name">Arbitrary name of the operation. Unique storage ID will be appended to the end of name.</param>
        /// <param name="group">Execution group. One of the dedicated groups, preferable from the current DTM service.</param>
        /// <param name="function">Returns results to the async. callback (if one is supplied) in case of normal execution, otherwise information errors are written to the event log.</param>
        /// <param name="asyncCallback">Optional, called upon normal and exceptional completion.</param>
        /// <param name="asyncState">Optional value to pass to the asyncCallback handler.</param>
        /// <param name="preSchedule">Optional.</param>
        /// <param name="threadType">Optional. Use <see cref="DtmOperationThreadType.Any"/> when operation result doesn't depend on the thread-specific variables or state.</param>
        /// <param name="executionType">Optional, overrides the <paramref name="group"/>'s <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</param>
        /// <returns>Uncancelable invokable object. It is returned by this method when pre-scheduling is complete.</returns>
        public DtmOperation<TResult> Start<TResult>(string name, DtmOperationExecutionGroup group, Func<DtmOperationContext, TResult> function, AsyncCallback asyncCallback = null, object asyncState = null, Action<DtmOperation<TResult>> preSchedule = null, DtmOperationThreadType? threadType = null, DtmOperationExecutionType? executionType = null)
        {
            var asyncOperationName = CreateAsyncOperationName(name, group);

            var type = executionType ?? group.ExecutionType;
            var dtmOperationThreadType = threadType ?? group.ThreadType;

            // Generic form of the uncancelable overload; the result of the function is carried by
            // the returned operation.
            var dtmOperation = new DtmOperation<TResult>(asyncOperationName, function, asyncCallback, asyncState);
            if (preSchedule != null)
            {
                try
                {
                    preSchedule.Invoke(dtmOperation);
                }
                catch (Exception pex)
                {
                    Logger.LogError(this, pex, "The 'preSchedule' action of operation '{0}' failed. The operation will be scheduled and executed, but errors or deadlock is possible.", asyncOperationName);
                }
            }

            AsyncOperation.Start(group.Name, dtmOperation, type, dtmOperationThreadType);
            return dtmOperation;
        }

        /// <summary>
        /// Wraps <paramref name="function"/> into a cancelable asynchronous operation, then starts it in the requested thread group with immediate pre-scheduling.
        /// </summary>
        /// <param name="name">Arbitrary name of the operation. Unique storage ID will be appended to the end of name.</param>
        /// <param name="group">Execution group. One of the dedicated groups, preferable from the current DTM service.</param>
        /// <param name="function">Returns results to the async. callback (if one is supplied) in case of normal execution, otherwise information errors are written to the event log.</param>
        /// <param name="asyncCallback">Optional, called upon normal and exceptional completion.</param>
        /// <param name="asyncState">Optional value to pass to the asyncCallback handler.</param>
        /// <param name="preSchedule">Optional.</param>
        /// <param name="threadType">Optional. Use <see cref="DtmOperationThreadType.Any"/> when operation result doesn't depend on the thread-specific variables or state.</param>
        /// <param name="executionType">Optional, overrides the <paramref name="group"/>'s <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</param>
        /// <returns>Cancelable invokable object. It is returned by this method when pre-scheduling is complete.</returns>
        public DtmOperation<TResult> Start<TResult>(string name, DtmOperationExecutionGroup group, Func<DtmOperationContext, DtmOperationCancellationToken, TResult> function, AsyncCallback asyncCallback = null, object asyncState = null, Action<DtmOperation<TResult>> preSchedule = null, DtmOperationThreadType? threadType = null, DtmOperationExecutionType? executionType = null)
        {
            var asyncOperationName = CreateAsyncOperationName(name, group);

            var type = executionType ?? group.ExecutionType;
            var dtmOperationThreadType = threadType ?? group.ThreadType;

            // Generic cancelable form; the steps and failure handling are the same as the other
            // Start overloads.
            var dtmOperation = new DtmOperation<TResult>(asyncOperationName, function, asyncCallback, asyncState);
            if (preSchedule != null)
            {
                try
                {
                    preSchedule.Invoke(dtmOperation);
                }
                catch (Exception pex)
                {
                    Logger.LogError(this, pex, "The 'preSchedule' action of operation '{0}' failed. The operation will be scheduled and executed, but errors or deadlock is possible.", asyncOperationName);
                }
            }

            AsyncOperation.Start(group.Name, dtmOperation, type, dtmOperationThreadType);
            return dtmOperation;
        }

        /// <summary>
        /// Creates a <see cref="ManualDtmOperation"/> from <paramref name="beginAction"/> and <paramref name="disableDeadlockDetection"/>, then starts it in the requested thread group with immediate pre-scheduling.
        /// </summary>
        /// <param name="name">Arbitrary name of the operation. Unique storage ID will be appended to the end of name.</param>
        /// <param name="group">Execution group. One of the dedicated groups, preferable from the current DTM service.</param>
        /// <param name="beginAction">Action that is invoked when the operation is executed. In the very beginning the action must call <see cref="ManualDtmOperation.SetExecuting"/> exactly once in order to let the DTM know that the operation is executing. The DTM is then in responsibility for ending the operation.</param>
        /// <param name="asyncCallback">Optional, called upon normal and exceptional completion.</param>
        /// <param name="asyncState">Optional value to pass to the asyncCallback handler.</param>
        /// <param name="preSchedule">Optional.</param>
        /// <param name="threadType">Optional. Use <see cref="DtmOperationThreadType.Any"/> when operation result doesn't depend on the thread-specific variables or state.</param>
        /// <param name="executionType">Optional, overrides the <paramref name="group"/>'s <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</param>
        /// <param name="disableDeadlockDetection">Optional. By default a deadlock detection is installed on the manual operations. May be set to <c>true</c> in order to use the manual operations as background operations taking undetermined amount of time to complete.</param>
        /// <param name="initialStepHasToCompleteSynchronously">Optional. When <c>true</c>, returns only after <paramref name="beginAction"/> has run (or the operation has ended).</param>
        /// <returns>Uncancelable manual invokable object, already started in the requested group.</returns>
        public ManualDtmOperation StartManual(string name, DtmOperationExecutionGroup group, Action<ManualDtmOperation> beginAction, AsyncCallback asyncCallback = null, object asyncState = null, Action<ManualDtmOperation> preSchedule = null, DtmOperationThreadType? threadType = null, DtmOperationExecutionType? executionType = null, bool disableDeadlockDetection = false, bool initialStepHasToCompleteSynchronously = false)
        {
            var asyncOperationName = CreateAsyncOperationName(name, group);

            var type = executionType ?? group.ExecutionType;
            var dtmOperationThreadType = threadType ?? group.ThreadType;

            // Both branches are assigned to a variable of type ManualDtmOperation; the
            // deadlockless type is chosen only when detection is disabled.
            var initialStepDone = initialStepHasToCompleteSynchronously ? new System.Threading.ManualResetEvent(false) : null;
            Action<ManualDtmOperation> action = initialStepDone == null ? beginAction : operation => { try { beginAction(operation); } finally { initialStepDone.Set(); } };
            var dtmOperation = disableDeadlockDetection ? new DeadlocklessManualDtmOperation(asyncOperationName, action, asyncCallback, asyncState) : new ManualDtmOperation(asyncOperationName, action, asyncCallback, asyncState);
            if (preSchedule != null)
            {
                try
                {
                    preSchedule.Invoke(dtmOperation);
                }
                catch (Exception pex)
                {
                    Logger.LogError(this, pex, "The 'preSchedule' action of operation '{0}' failed. The operation will be scheduled and executed, but errors or deadlock is possible.", asyncOperationName);
                }
            }

            // The explicit cast picks the controller overload that takes a DtmOperation.
            AsyncOperation.Start(group.Name, dtmOperation as DtmOperation, type, dtmOperationThreadType);
            if (initialStepDone != null)
            {
                System.Threading.WaitHandle.WaitAny(new[] { initialStepDone, dtmOperation.AsyncWaitHandle });
            }
            return dtmOperation;
        }

        /// <summary>
        /// Creates a <see cref="ManualDtmOperation"/> from <paramref name="beginAction"/> and <paramref name="disableDeadlockDetection"/>, then starts it in the requested thread group with immediate pre-scheduling.
        /// </summary>
        /// <param name="name">Arbitrary name of the operation. Unique storage ID will be appended to the end of name.</param>
        /// <param name="group">Execution group. One of the dedicated groups, preferable from the current DTM service.</param>
        /// <param name="beginAction">Action that is invoked when the operation is executed. In the very beginning the action must call <see cref="ManualDtmOperation.SetExecuting"/> exactly once in order to let the DTM know that the operation is executing. The DTM is then in responsibility for ending the operation.</param>
        /// <param name="asyncCallback">Optional, called upon normal and exceptional completion.</param>
        /// <param name="asyncState">Optional value to pass to the asyncCallback handler.</param>
        /// <param name="preSchedule">Optional.</param>
        /// <param name="threadType">Optional. Use <see cref="DtmOperationThreadType.Any"/> when operation result doesn't depend on the thread-specific variables or state.</param>
        /// <param name="executionType">Optional, overrides the <paramref name="group"/>'s <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</param>
        /// <param name="disableDeadlockDetection">Optional. By default a deadlock detection is installed on the manual operations. May be set to <c>true</c> in order to use the manual operations as background operations taking undetermined amount of time to complete.</param>
        /// <returns>Cancelable manual invokable object, already started in the requested group.</returns>
        public ManualDtmOperation StartManual(string name, DtmOperationExecutionGroup group, Action<ManualDtmOperation, DtmOperationCancellationToken> beginAction, AsyncCallback asyncCallback = null, object asyncState = null, Action<ManualDtmOperation> preSchedule = null, DtmOperationThreadType? threadType = null, DtmOperationExecutionType? executionType = null, bool disableDeadlockDetection = false)
        {
            var asyncOperationName = CreateAsyncOperationName(name, group);

            var type = executionType ?? group.ExecutionType;
            var dtmOperationThreadType = threadType ?? group.ThreadType;

            // Same as the uncancelable manual overload, with a begin action that also gets a
            // cancellation token.
            var dtmOperation = disableDeadlockDetection ? new DeadlocklessManualDtmOperation(asyncOperationName, beginAction, asyncCallback, asyncState) : new ManualDtmOperation(asyncOperationName, beginAction, asyncCallback, asyncState);
            if (preSchedule != null)
            {
                try
                {
                    preSchedule.Invoke(dtmOperation);
                }
                catch (Exception pex)
                {
                    Logger.LogError(this, pex, "The 'preSchedule' action of operation '{0}' failed. The operation will be scheduled and executed, but errors or deadlock is possible.", asyncOperationName);
                }
            }

            AsyncOperation.Start(group.Name, dtmOperation as DtmOperation, type, dtmOperationThreadType);
            return dtmOperation;
        }

        /// <summary>
        /// Creates a <see cref="ManualDtmOperation"/> from <paramref name="beginAction"/> and <paramref name="disableDeadlockDetection"/>, then starts it in the requested thread group with immediate pre-scheduling.
        /// </summary>
        /// <param name="name">Arbitrary name of the operation. Unique storage ID will be appended to the end of name.</param>
        /// <param name="group">Execution group. One of the dedicated groups, preferable from the current DTM service.</param>
        /// <param name="beginAction">Action that is invoked when the operation is executed. In the very beginning the action must call <see cref="ManualDtmOperation.SetExecuting"/> exactly once in order to let the DTM know that the operation is executing. The DTM is then in responsibility for ending the operation.</param>
        /// <param name="asyncCallback">Optional, called upon normal and exceptional completion.</param>
        /// <param name="asyncState">Optional value to pass to the asyncCallback handler.</param>
        /// <param name="preSchedule">Optional.</param>
        /// <param name="threadType">Optional. Use <see cref="DtmOperationThreadType.Any"/> when operation result doesn't depend on the thread-specific variables or state.</param>
        /// <param name="executionType">Optional, overrides the <paramref name="group"/>'s <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</param>
        /// <param name="disableDeadlockDetection">Optional. By default a deadlock detection is installed on the manual operations. May be set to <c>true</c> in order to use the manual operations as background operations taking undetermined amount of time to complete.</param>
        /// <returns>Uncancelable manual invokable object, already started in the requested group.</returns>
        public ManualDtmOperation<TResult> StartManual<TResult>(string name, DtmOperationExecutionGroup group, Action<ManualDtmOperation<TResult>> beginAction, AsyncCallback asyncCallback = null, object asyncState = null, Action<ManualDtmOperation<TResult>> preSchedule = null, DtmOperationThreadType? threadType = null, DtmOperationExecutionType? executionType = null, bool disableDeadlockDetection = false)
        {
            var asyncOperationName = CreateAsyncOperationName(name, group);

            var type = executionType ?? group.ExecutionType;
            var dtmOperationThreadType = threadType ?? group.ThreadType;

            // Generic manual form; with detection disabled the deadlockless generic type is
            // created.
            var dtmOperation = disableDeadlockDetection ? new DeadlocklessManualDtmOperation<TResult>(asyncOperationName, beginAction, asyncCallback, asyncState) : new ManualDtmOperation<TResult>(asyncOperationName, beginAction, asyncCallback, asyncState);
            if (preSchedule != null)
            {
                try
                {
                    preSchedule.Invoke(dtmOperation);
                }
                catch (Exception pex)
                {
                    Logger.LogError(this, pex, "The 'preSchedule' action of operation '{0}' failed. The operation will be scheduled and executed, but errors or deadlock is possible.", asyncOperationName);
                }
            }

            AsyncOperation.Start(group.Name, dtmOperation, type, dtmOperationThreadType);
            return dtmOperation;
        }

        /// <summary>
        /// Creates a <see cref="ManualDtmOperation"/> from <paramref name="beginAction"/> and <paramref name="disableDeadlockDetection"/>, then starts it in the requested thread group with immediate pre-scheduling.
        /// </summary>
        /// <param name="name">Arbitrary name of the operation. Unique storage ID will be appended to the end of name.</param>
        /// <param name="group">Execution group. One of the dedicated groups, preferable from the current DTM service.</param>
        /// <param name="beginAction">Action that is invoked when the operation is executed. In the very beginning the action must call <see cref="ManualDtmOperation.SetExecuting"/> exactly once in order to let the DTM know that the operation is executing. The DTM is then in responsibility for ending the operation.</param>
        /// <param name="asyncCallback">Optional, called upon normal and exceptional completion.</param>
        /// <param name="asyncState">Optional value to pass to the asyncCallback handler.</param>
        /// <param name="preSchedule">Optional.</param>
        /// <param name="threadType">Optional. Use <see cref="DtmOperationThreadType.Any"/> when operation result doesn't depend on the thread-specific variables or state.</param>
        /// <param name="executionType">Optional, overrides the <paramref name="group"/>'s <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</param>
        /// <param name="disableDeadlockDetection">Optional. By default a deadlock detection is installed on the manual operations. May be set to <c>true</c> in order to use the manual operations as background operations taking undetermined amount of time to complete.</param>
        /// <returns>Cancelable manual invokable object, already started in the requested group.</returns>
        public ManualDtmOperation<TResult> StartManual<TResult>(string name, DtmOperationExecutionGroup group, Action<ManualDtmOperation<TResult>, DtmOperationCancellationToken> beginAction, AsyncCallback asyncCallback = null, object asyncState = null, Action<ManualDtmOperation<TResult>> preSchedule = null, DtmOperationThreadType? threadType = null, DtmOperationExecutionType? executionType = null, bool disableDeadlockDetection = false)
        {
            var asyncOperationName = CreateAsyncOperationName(name, group);

            var type = executionType ?? group.ExecutionType;
            var dtmOperationThreadType = threadType ?? group.ThreadType;

            // Generic cancelable manual form; otherwise the same steps as the other StartManual
            // overloads.
            var dtmOperation = disableDeadlockDetection ? new DeadlocklessManualDtmOperation<TResult>(asyncOperationName, beginAction, asyncCallback, asyncState) : new ManualDtmOperation<TResult>(asyncOperationName, beginAction, asyncCallback, asyncState);
            if (preSchedule != null)
            {
                try
                {
                    preSchedule.Invoke(dtmOperation);
                }
                catch (Exception pex)
                {
                    Logger.LogError(this, pex, "The 'preSchedule' action of operation '{0}' failed. The operation will be scheduled and executed, but errors or deadlock is possible.", asyncOperationName);
                }
            }

            AsyncOperation.Start(group.Name, dtmOperation, type, dtmOperationThreadType);
            return dtmOperation;
        }

        /// <summary>
        /// Enqueues <paramref name="waitingGroup"/> to wait for <paramref name="monitorGroups"/> to execute all queued operations.
        /// </summary>
        /// <param name="waitingGroup">Execution group that will be waiting until <paramref name="monitorGroups"/> execute all operations.</param>
        /// <param name="monitorGroups">Execution groups that will be monitored to be empty. Must have <see cref="DtmOperationExecutionType.Sequentially"/> types.</param>
        /// <exception cref="ArgumentException"><paramref name="monitorGroups"/> have invalid <see cref="DtmOperationExecutionGroup.ExecutionType"/>.</exception>
        public void EnqueueWaitExecutionGroupEmptyOperation(DtmOperationExecutionGroup waitingGroup, params DtmOperationExecutionGroup[] monitorGroups)
        {
            // All groups are checked before anything is queued, so a bad group throws without
            // leaving some waits already enqueued.
            foreach (var monitorGroup in monitorGroups)
            {
                if (monitorGroup.ExecutionType != DtmOperationExecutionType.Sequentially)
                {
                    // Only a sequential group runs a newly queued operation after everything ahead
                    // of it, which is what lets that operation signal that the group has drained.
                    throw new ArgumentException("Expected ExecutionType DtmOperationExecutionType.Sequentially");
                }
            }
            // One manual operation is queued in the waiting group per monitored group; with an
            // empty array nothing is queued and nothing waits.
            foreach (var monitorGroup in monitorGroups)
            {
                // Used both for the manual wait and for the probe in the monitored group, so both
                // carry the same prefix in logs.
                var dtmOperationName = waitingGroup.Name + " waits for " + monitorGroup.Name;
                // The manual operation holds the waiting group until completed; the probe is
                // queued only when this operation starts executing.
                StartManual(dtmOperationName, waitingGroup, waitingContext =>
                {
                    // Queued behind everything already in the monitored group, so it runs only
                    // once those have finished.
                    Start(dtmOperationName, monitorGroup,
                          context =>
                          {
                              // Completing the manual operation releases the waiting group.
                              waitingContext.SetCompletedWithStateWorkaround(); 
                          });
                });
            }
        }

        #endregion
    }
}
