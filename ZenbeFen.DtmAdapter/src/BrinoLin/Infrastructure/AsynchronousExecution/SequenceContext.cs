/*
 * Holds the run-time state of one resumable sequence: its execution state, resume position, stack
 * of saved local variables, awaited request ids and results. The constructor puts the context in
 * Created. Reset moves it to Initialized, and outside callers may only set Executing or Finished.
 * Yield sizes the result slots and WaitForResponse records the resume position, then suspends the
 * context and locks the stack when BreakAfterYield is set. FinalizeExecution marks the context
 * Finished and raises OnExecutionFinished. Dispose clears the stack, unregisters request ids and
 * ends in Disposed. Contexts can be chained through a parent so ToString shows the nesting.
 */
using System;
using System.Collections;
using System.ComponentModel;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Diagnostics;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using System.Text;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution {
  /// <summary>
  /// Represents execution context of asynchronous co-routine execution.
  /// </summary>
  internal class SequenceContext : IDisposable {
    //-------------------- constants --------------------

    private const string FunctionNameSeparator = "_";

    /// <summary>
    /// Represents an execution state of sequence.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SequenceExecutionState {
      [EditorBrowsable(EditorBrowsableState.Never)] Created,
      [EditorBrowsable(EditorBrowsableState.Never)] Initialized,
      Executing,
      SuspendedAfterYield,
      Finished,
      [EditorBrowsable(EditorBrowsableState.Never)] Disposed
    }

    /// <summary>
    /// Represents special execution positions.
    /// </summary>
    private enum SpecialExecutionPositions {
      /// <summary>
      /// Sentinel values assigned to _ExecutionPosition by the state setter: -1 before
      /// initialization, 0 after Reset, and int.MaxValue once finished or disposed.
      /// </summary>
      Created = -1,
      Initialized = 0,
      Finished = int.MaxValue
    }

    //-------------------- delegates --------------------

    public delegate void OnExecutionFinishedEventHandler(SequenceContext context);

    //-------------------- fields --------------------

    /// <summary>
    /// Default domain name.
    /// </summary>
    private static string _DefaultDomainName = CoRoutine.SequenceDomains.DefaultDomainName;

    /// <summary>
    /// Internal collection for storing all sequence related information.
    /// </summary>
    private SequenceContextInformation _ContextInformation;

    /// <summary>
    /// Indicates whether this object was already disposed.
    /// </summary>
    private bool _Disposed = false;

    /// <summary>
    /// Object parameters stack (it is needed for async co-routines).
    /// </summary>
    private Stack _Stack = new Stack();

    /// <summary>
    /// Unique identifier of this context used for Request/Response pattern
    /// </summary>
    private int _RequestIdentifier = -1;

    /// <summary>
    /// Indicates whether the local variables stack is locked.
    /// </summary>
    private bool _StackLocked = false;

    /// <summary>
    /// Stores whether execution is suspended after a yield.
    /// </summary>
    private bool _BreakAfterYield = true;

    /// <summary>
    /// Execution position or index of sequence instruction after which 
    /// function was suspended.
    /// </summary>
    private int _ExecutionPosition = (int) SpecialExecutionPositions.Created;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public int BreakpointsCounter;

    /// <summary>
    /// Execution state (created, initialized, executing, suspended, finished or disposed).
    /// </summary>
    private SequenceExecutionState _InternalSequenceExecutionState;

    /// <summary>
    /// Function parameters.
    /// </summary>
    private object[] _SequenceParameters = null;

    /// <summary>
    /// Execution results.
    /// </summary>
    private ExecutionResult _ExecutionResult;

    /// <summary>
    /// The request ids the context currently waits on. It is replaced or cleared through
    /// clearReferenceIdentifiers, so old ids are unregistered from CoRoutine before being dropped.
    /// </summary>
    private AsyncRequestCollection _AsyncRequestCollection;

    /// <summary>
    /// Created once per context and passed to every ExecutionResult built later. Results recreated
    /// by Reset, Yield or SetSequenceResult therefore share the same handler.
    /// </summary>
    private SequenceExceptionsHandler _ExceptionsHandler;

    //-------------------- event handlers --------------------

    public event OnExecutionFinishedEventHandler OnExecutionFinished;

    //-------------------- properties --------------------

    #region ##### public properties ##### 

    public int RequestIdentifier {
      // Assigned once in the constructor and never changed. SetSequenceResult(BrinoLinException, ...)
      // also uses it as the request id of its single result.
      get { return _RequestIdentifier; }
    }

    /// <summary>
    /// Always set by the constructor. Many members read it without a null check.
    /// </summary>
    public SequenceContextInformation ContextInformation {
      get { return _ContextInformation; }
    }

    public ExecutionResult ExecutionResult {
      get { return _ExecutionResult; }
      // Only the setter checks for disposal. The getter still returns the last result after
      // Dispose.
      set {
        CheckDisposedState();
        _ExecutionResult = value;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public SequenceExecutionState ExecutionState {
      get { return _InternalSequenceExecutionState; }
      set {
        // Outside code may only move the context to Executing or Finished. Writing through the
        // private property applies its position and stack-lock side effects.
        DbC.Assert(this,
          value == SequenceExecutionState.Executing ||
          value == SequenceExecutionState.Finished,
          "You are not allowed to set this execution state: " + value.ToString() + ".");
        _SequenceExecutionState = value;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)] public bool BreakAfterYield {
      get { return _BreakAfterYield; }
      set { _BreakAfterYield = value; }
    }

    /// <summary>
    /// Read-only from outside. WaitForResponse writes it directly, and state changes overwrite it
    /// with the sentinel values.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] public int ExecutionPosition {
      get { return _ExecutionPosition; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)] public object[] SequenceParameters {
      get {
        CheckDisposedState();
        return _SequenceParameters;
      }
      set {
        CheckDisposedState();
        _SequenceParameters = value;
      }
    }

    /// <summary>
    /// Every internal state change goes through this setter so the position and stack lock stay in
    /// step with the state.
    /// </summary>
    private SequenceExecutionState _SequenceExecutionState
    {
      get { return _InternalSequenceExecutionState; }
      set
      {
        _InternalSequenceExecutionState = value;
        if (value == SequenceExecutionState.Executing) {
          // In automatic storage mode, entering Executing releases the lock that WaitForResponse
          // set. In manual mode the lock stays until PopObject empties the stack.
          if (!ContextInformation.IsManualLocalVariables) {
            _StackLocked = false;
          }
        } else if (value == SequenceExecutionState.Created) {
          _ExecutionPosition = (int) SpecialExecutionPositions.Created;
        } else if (value == SequenceExecutionState.Initialized) {
          _ExecutionPosition = (int) SpecialExecutionPositions.Initialized;
        } else if (value == SequenceExecutionState.Finished ||
                   value == SequenceExecutionState.Disposed) {
          _ExecutionPosition = (int) SpecialExecutionPositions.Finished;
        }
      }
    }

    #endregion

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    public SequenceContext() : this(null, _DefaultDomainName, true, SequenceSynchronizationType.NotRequired) {
    }

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    public SequenceContext(string sequenceDomainName) : this(null, sequenceDomainName, true, SequenceSynchronizationType.NotRequired) {
    }

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    public SequenceContext(string sequenceDomainName, SequenceSynchronizationType syncType)
      : this(null, sequenceDomainName, true, syncType) {
    }

    /// <summary>
    /// Creates a new instance of this class.
    /// </summary>
    /// <param name="parentExecutionContext">Execution context of parent which tries to 
    /// execute another sequence.</param>
    public SequenceContext(SequenceContext parentExecutionContext)
      : this(parentExecutionContext, parentExecutionContext.ContextInformation.SequenceDomainName, true, SequenceSynchronizationType.NotRequired) {
    }

    /// <summary>
    /// Initializes all internal structures and fields.
    /// </summary>
    public SequenceContext(SequenceContext parentExecutionContext, string sequenceDomainName) :
      this(parentExecutionContext, sequenceDomainName, true, SequenceSynchronizationType.NotRequired) {
    }

    /// <summary>
    /// Initializes all internal structures and fields.
    /// </summary>
    /// <param name="parentExecutionContext">Context of parent sequence.</param>
    /// <param name="autoDispose">Can be used to commit manual disposing.</param>
    /// <param name="sequenceDomainName">User defined domain name.
    /// The SequenceContext with equal strings.</param>
    private SequenceContext(SequenceContext parentExecutionContext, string sequenceDomainName, bool autoDispose, SequenceSynchronizationType syncType) {
      // The handler is created first because ExecutionResult needs it. Setting Created touches
      // only _ExecutionPosition (set to -1), so it works before _ContextInformation exists.
      // Executing would dereference it.
      _ExceptionsHandler = new SequenceExceptionsHandler(this);
      _SequenceExecutionState = SequenceExecutionState.Created;

      _Disposed = false;
      // The id comes from CoRoutine and is never changed afterwards.
      _RequestIdentifier = CoRoutine.CreateSequenceIdentifier();
      _ContextInformation = new SequenceContextInformation(autoDispose, sequenceDomainName, parentExecutionContext, syncType);
      _ExecutionResult = new ExecutionResult(_ExceptionsHandler);

      BreakAfterYield = true;
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~SequenceContext() {
      Dispose(false);
    }

    /// <summary>
    /// The child keeps a reference to this context as parent and takes its domain name.
    /// </summary>
    public SequenceContext NewChild() {
      return new SequenceContext(this);
    }

    /// <summary>
    /// Same as NewChild(), but the child gets the given domain instead of the parent's.
    /// </summary>
    public SequenceContext NewChild(String sequenceDomain) {
      return new SequenceContext(this, sequenceDomain);
    }

    /// <summary>
    /// Calls protected <see cref="Dispose(bool)"/> method.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #region ##### service methods #####

    public bool IsDisposed() {
      // Locks on the instance, the same lock Dispose holds while tearing down.
      lock (this) {
        return _Disposed;
      }
    }

    /// <summary>
    /// A disposed context counts as finished. Otherwise only the Finished state does, and no lock
    /// is taken.
    /// </summary>
    public bool IsFinished() {
      bool ret = true;
      if (!_Disposed)
        ret = ExecutionState == SequenceExecutionState.Finished;

      return ret;
    }

    public override string ToString() {
      string ret;

      string parent = string.Empty;
      // Each parent is rendered recursively and joined with " \ ", so a nested context prints its
      // whole chain ending with itself.
      if (ContextInformation.ParentSequenceContext != null) {
        parent = ContextInformation.ParentSequenceContext.ToString() + " \\ ";
      }

      if (!_Disposed && ContextInformation.SequenceFunction != null) {
        ret = ContextInformation.SequenceFunction.Method.Name;
        // The last two "_" separated parts of the method name are removed. Example:
        // "ReadData_Step_7" gives end 14, then 8, so the output is "ReadData [id]". The name needs
        // at least two separators, because with one the second search returns -1 and Substring
        // fails.
        int end = ret.LastIndexOf(FunctionNameSeparator);
        end = ret.LastIndexOf(FunctionNameSeparator, end - 1);
        ret = ret.Substring(0, end) + " [" + RequestIdentifier.ToString() + "]";
      } else {
        ret = "<SequenceFunction not set> [" + RequestIdentifier.ToString() + "]";
      }

      ret = parent + ret;
      return ret;
    }

    public string ToString(bool useExtendedInformation) {
      string ret = ToString();

      if (useExtendedInformation) {
        // Produces the form Domain::"base text" @ target. The target text comes from the
        // delegate's instance.
        ret = ContextInformation.SequenceDomainName + "::\"" + ret + "\"";

        if (!_Disposed && ContextInformation.SequenceFunction != null) {
          ret = ret + " @ " + ContextInformation.SequenceFunction.Target.ToString();
        } else {
          ret += " @ <Unknown sequence function>";
        }
      }
      return ret;
    }

    #endregion

    #region ##### disposing #####

    protected bool Disposed {
      get { return _Disposed; }
    }

    /// <summary>
    /// Diposes all internal logtypes and switches the "Disposed" flag to true.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      // The instance lock is taken only after the unlocked check. _Disposed is set first so other
      // disposal checks see the context as gone during teardown.
      if (!Disposed) {
        lock (this) {
          _Disposed = true;

          if (_Stack != null) {
            _Stack.Clear();
          }

          if (disposing) {
            // Request ids are unregistered only on an explicit Dispose, not from the finalizer.
            clearReferenceIdentifiers();
          }

          _Stack = null;

          _SequenceParameters = null;

          // asynchronous exit of diagnostic information if it was not output yet.
          if ((_ContextInformation != null) && (_ContextInformation.DiagnosticThread != null)) {
            _ContextInformation.DiagnosticThread.Close();
            _ContextInformation.DiagnosticThread = null;
          }

          if (disposing) {
            // An explicit Dispose always goes through Finished and raises OnExecutionFinished,
            // even when execution had already finished before.
            FinalizeExecution();
          }

          // Setting Disposed moves _ExecutionPosition to int.MaxValue.
          _SequenceExecutionState = SequenceExecutionState.Disposed;
        }
      }
    }

    protected void CheckDisposedState() {
      DbC.RequireNotDisposed(this, _Disposed);
    }

    #endregion () disposing

    #region ##### sequence start/suspend/resume/finish #####

    /// <summary>
    /// Requires a set sequence function and the Executing state. When BreakAfterYield is false, no
    /// result slot is prepared.
    /// </summary>
    public void Yield() {
      AssertContextExecuting();

      if (BreakAfterYield) {
        initExecutionResults(1);
      }
    }

    public void Yield(AsyncRequestCollection requestIdentifiers) {
      AssertContextExecuting();

      DbC.RequireParameterNotNull(this, requestIdentifiers);
      DbC.Require(this, requestIdentifiers.Count > 0, "Empty collection cannot be used.");

      // Passing the collection already held keeps its ids registered. A different collection first
      // unregisters the old one.
      if (!ReferenceEquals(requestIdentifiers, _AsyncRequestCollection)) {
        clearReferenceIdentifiers();

        _AsyncRequestCollection = requestIdentifiers;
      }
      // Results are sized to the number of requests. For example, three request ids give a result
      // object with three slots.
      initExecutionResults(requestIdentifiers.Count);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool WaitForResponse(int executionPosition) {
      bool ret = false;
      // The position is recorded even when no suspension happens.
      _ExecutionPosition = executionPosition;
      // Returns false and leaves the state at Executing when BreakAfterYield is off. Otherwise the
      // context is suspended and the stack is frozen.
      if (BreakAfterYield) {
        _SequenceExecutionState = SequenceExecutionState.SuspendedAfterYield;
        // also lock stack so no pop or push operations can be done now.
        _StackLocked = true;
        ret = true;
      }
      return ret;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void Reset() {
      // Only a freshly created or finished context may be reset. A suspended or executing one
      // fails the assertion.
      CheckDisposedState();
      DbC.Assert(this, (_SequenceExecutionState == SequenceExecutionState.Created) ||
                       (_SequenceExecutionState == SequenceExecutionState.Finished),
        "The sequence is still executing. Please use this function only after execution will be finished.");

      // Saved local variables and the stack lock are dropped, and a new empty result replaces the
      // old one.
      _Stack.Clear();
      _StackLocked = false;
      _ExecutionResult = new ExecutionResult(_ExceptionsHandler);
      // Initialized sets the position to 0.
      _SequenceExecutionState = SequenceExecutionState.Initialized;
    }

    #endregion

    #region ##### parameters/result #####

    public void SetSequenceResult(BrinoLinException executionResult, params object[] resultValues) {
      // Builds one AsyncResult under this context's own request id.
      SetSequenceResult(new AsyncResult(RequestIdentifier, executionResult, resultValues));
    }

    public void SetSequenceResult(params AsyncResult[] executionResults) {
      DbC.RequireParameterNotNull(this, executionResults);

      DbC.Require(this, executionResults.Length != 0, "At least one execution result should be defined");

      // Any previous result is replaced. Results are appended in the order given.
      _ExecutionResult = new ExecutionResult(_ExceptionsHandler, executionResults.Length);
      for (int i = 0; i < executionResults.Length; i++) {
        _ExecutionResult.MultipleResults.Append(executionResults[i]);
      }
    }

    #endregion

    #region ##### local variable storage #####

    /// <summary>
    /// Validation runs before any element is pushed, so a rejected call leaves the stack unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PushObject(params object[] dataObjects) {
      checkStack();
      DbC.RequireParameterNotNull(this, dataObjects);
      DbC.Require(this, dataObjects.Length != 0, "At least one object should be specified.");

      // Elements are pushed in array order, so the last one ends up on top. Push(a, b) pops as b,
      // then a.
      for (int i = 0; i < dataObjects.Length; i++) {
        _Stack.Push(dataObjects[i]);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PushObject(object localVariable) {
      checkStack();
      _Stack.Push(localVariable);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public object PopObject() {
      object ret = null;

      // Manual mode checks for an empty stack and clears the lock when the last saved variable is
      // taken, which lets the next step push again.
      if (ContextInformation.IsManualLocalVariables) {
        DbC.Require(this, _Stack.Count > 0, "No any elements in stack.");
        ret = _Stack.Pop();
        if (_Stack.Count == 0) {
          _StackLocked = false;
        }

      } else {
        // Automatic mode pops without a count check.
        ret = _Stack.Pop();
      }

      return ret;
    }

    /// <summary>
    /// Returns the contents bottom to top without changing the stack. With a, b, c pushed, the pops
    /// fill slots 2, 1, 0, giving {a, b, c}, and the pushes in that order rebuild the stack.
    /// </summary>
    public object[] PeekObjects() {
      int count = _Stack.Count;
      object[] ret = new object[count];
      while (_Stack.Count > 0) {
        count--;
        ret[count] = _Stack.Pop();
      }
      foreach (object e in ret) {
        _Stack.Push(e);
      }
      return ret;
    }

    #endregion

    #region ##### request/response pattern #####
    internal void FinalizeExecution() {
      // Goes through the public setter, which only accepts Executing or Finished. The event is
      // raised after the state changes, so handlers see Finished.
      ExecutionState = SequenceExecutionState.Finished;
      raiseOnExecutionFinishedEvent();
    }

    internal void FinalizeExecution(BrinoLinException unhandledException) {
      // The exception is stored before the state changes so that OnExecutionFinished handlers can
      // read it from the result.
      this.ExecutionResult.UnhandledExceptions.UnhandledException = unhandledException;

      ExecutionState = SequenceExecutionState.Finished;
      raiseOnExecutionFinishedEvent();
    }

    /// <summary>
    /// Unregisters any ids held before and connects a new set of the requested size, which also
    /// becomes the collection the context waits on.
    /// </summary>
    public AsyncRequestCollection CreateAsyncRequests(int numberOfRequestIdentifiers) {
      DbC.Require(this, numberOfRequestIdentifiers > 0, "Number of Request Identifiers must be > 0.");

      clearReferenceIdentifiers();
      _AsyncRequestCollection = AsyncRequestCollection.ConnectAsyncRequests(this, numberOfRequestIdentifiers);
      return _AsyncRequestCollection;
    }

    /// <summary>
    /// Unregisters the current ids, if any, and leaves the context with no collection.
    /// </summary>
    public void ClearAsyncRequests() {
      clearReferenceIdentifiers();
      _AsyncRequestCollection = null;
    }

    /// <summary>
    /// A linear search for the slot of a request id. For example, with ids {5, 6, 7}, id 6 gives 1.
    /// A missing id makes DbC.Fail report every held id, written like {5,6,7,}.
    /// </summary>
    internal int IndexOfMultipleRequestId(int checkRequestId) {
      DbC.Require(this, _AsyncRequestCollection != null, "_AsyncResultCollection != null required.");
      DbC.Require(this, _AsyncRequestCollection.Count > 0, "_AsyncResultCollection.Count>0 required.");
      int ret = -1;
      for (int i = 0; i < _AsyncRequestCollection.Count; i++) {
        if (_AsyncRequestCollection[i] == checkRequestId) {
          ret = i;
          break;
        }
      }
      if (ret == -1) {
        StringBuilder sb = new StringBuilder();
        sb.Append("IndexOfMultipleRequestId called with ");
        sb.Append(checkRequestId);
        sb.Append(" but _AsyncRequestCollection contains only ");
        sb.Append("{");
        for (int i = 0; i < _AsyncRequestCollection.Count; i++) {
          sb.Append(_AsyncRequestCollection[i]);
          sb.Append(",");
        }
        sb.Append("}");
        DbC.Fail(this, sb.ToString());
      }
      return ret;
    }
    #endregion

    private void raiseOnExecutionFinishedEvent() {
      // Checks for subscribers so that raising the event with no handlers does nothing.
      if (OnExecutionFinished != null) {
        OnExecutionFinished(this);
      }
    }

    private void checkStack() {
      // In manual mode, pushing while Executing is refused until the previous step's variables
      // have been popped, because the lock from WaitForResponse stays set until then.
      if (ContextInformation.IsManualLocalVariables) {
        DbC.Assert(this,
          _SequenceExecutionState != SequenceExecutionState.Executing ||
          !_StackLocked,
          "Not all stored local variables from last execution step are removed from stack. " +
          "Use Pop operation.");
      } else {
        DbC.Assert(this,
          _StackLocked,
          "You cannot use Pop/Push operations in automatic local variables " +
          "storage mode. Use [ManualLocalVariablesStorage] if you want to do this manually, " +
          "but there is only one reason for this - performance optimization.");
      }
    }

    private void initExecutionResults(int count) {
      // When the count matches, the existing result object is cleared and reused. For example, two
      // successive yields on three requests keep one result with three slots.
      if (count == _ExecutionResult.MultipleResults.Size) {
        _ExecutionResult.MultipleResults.Clear();
      } else {
        _ExecutionResult = new ExecutionResult(_ExceptionsHandler, count);
      }
    }

    /// <summary>
    /// Drops the collection only after CoRoutine has unregistered its ids.
    /// </summary>
    private void clearReferenceIdentifiers() {
      if (_AsyncRequestCollection != null) {
        CoRoutine.UnregisterReferenceIdentifiers(_AsyncRequestCollection);
        _AsyncRequestCollection = null;
      }
    }

    /// <summary>
    /// Both checks fail through DbC with a hint to run the CoRoutine compiler. It checks that a
    /// function is set and that the state is exactly Executing.
    /// </summary>
    private void AssertContextExecuting() {
      DbC.Assert(this, ContextInformation.SequenceFunction!=null,
        "SequenceFunction not set, please check whether CoRoutineCompiler processed this assembly.");
      if (_InternalSequenceExecutionState != SequenceExecutionState.Executing) {
        DbC.Fail(this,
          "Execution state should be 'Executing' but is '" + _InternalSequenceExecutionState.ToString() +
          "'. Please check whether CoRoutineCompiler processed this assembly.");
      }
    }
  }
}
