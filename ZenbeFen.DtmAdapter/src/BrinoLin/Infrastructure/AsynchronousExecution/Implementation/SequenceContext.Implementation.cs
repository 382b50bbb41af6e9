/*
 * Holds the per-context settings of a sequence and the object a waiter uses to refer to a context.
 * SequenceContextInformation keeps the parent link, domain name, auto-dispose flag and diagnostic
 * thread. Assigning its sequence function reads that method's attributes to fix the local-variable
 * storage mode and synchronization type. SequenceSynchronization wraps one SequenceContext
 * together with a waiting counter and drops its reference to it when disposed.
 */
using System;
using System.Reflection;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Diagnostics;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation {
  internal class SequenceContextInformation {

    private SequenceContext _parentSequenceContext;
    private string _SequenceDomainName;
    private bool _AutoDispose;
    private DiagnosticThread _DiagnosticThread;
    private Delegate _SequenceFunction;
    private bool _IsManualLocalVariables;
    private SequenceSynchronizationType _SequenceSynchronizationType;

    internal SequenceContext ParentSequenceContext {
      get { return _parentSequenceContext; }
      set { _parentSequenceContext = value; }
    }

    internal string SequenceDomainName {
      get { return _SequenceDomainName; }
      set { _SequenceDomainName = value; }
    }

    internal bool AutoDispose {
      get { return _AutoDispose; }
      set { _AutoDispose = value; }
    }

    internal DiagnosticThread DiagnosticThread {
      get { return _DiagnosticThread; }
      set { _DiagnosticThread = value; }
    }

    /// <summary>
    /// Returns the delegate last assigned, including one whose attributes failed validation,
    /// because the setter stores the value before checking it.
    /// </summary>
    internal Delegate SequenceFunction {
      get { return _SequenceFunction; }
      // Setting a function re-reads its attributes. Exactly one
      // SequenceImplementationFoundAttribute is required, otherwise a Fatal BrinoLinException is
      // thrown. Setting null leaves both derived values unchanged.
      set {
        _SequenceFunction = value;
        // A null delegate skips validation, so the storage mode and sync type keep the values from
        // the constructor or from the previous function.
        if (value != null && value.Method != null) {
          MethodInfo m = value.Method;
                    object[] attrObjs = m.GetCustomAttributes(typeof(SequenceImplementationFoundAttribute),
            false);
                    if ((attrObjs == null) || (attrObjs.Length != 1)) {
                        throw new BrinoLinException(
              ExceptionClassification.Fatal,
              "Method '" + m.Name +
              "' contains invalid attributes.");
                    }
                    SequenceImplementationFoundAttribute hostAttr =
            (SequenceImplementationFoundAttribute)attrObjs[0];
          // Only an attribute declared directly on the method counts, because the inherit flag is
          // false. Its presence switches the context to manual push/pop of local variables.
          _IsManualLocalVariables = m.IsDefined(typeof(ManualLocalVariablesStorageAttribute), false);
          _SequenceSynchronizationType = hostAttr.SequenceSynchronizationType;
        } 
      }
    }

    internal bool IsManualLocalVariables {
      get { return _IsManualLocalVariables; }
    }

    internal SequenceSynchronizationType SequenceSynchronizationType {
      get { return _SequenceSynchronizationType; }
    }

    /// <summary>
    /// The sync type is written straight to the field because the property is read-only. A later
    /// SequenceFunction assignment overwrites it with the value from the method's attribute. Each
    /// instance creates its own DiagnosticThread.
    /// </summary>
    internal SequenceContextInformation(
      bool autoDispose, string sequenceDomainName,
      SequenceContext parentSequenceContext, 
      SequenceSynchronizationType syncType) {
      DiagnosticThread = new DiagnosticThread();
      AutoDispose = autoDispose;
      SequenceDomainName = sequenceDomainName;
      ParentSequenceContext = parentSequenceContext;
      _SequenceSynchronizationType = syncType;
    }
  }
  
  internal class SequenceSynchronization: IDisposable
  {
    #region ########## fields ##########

    private bool _Disposed = false;
    private SequenceContext _SequenceContext;
    private int _WaitingCounter = 0;

    #endregion

    #region ########## properties ##########

    /// <summary>
    /// Throws through the DbC disposed check once Dispose has run, while WaitingCounter stays
    /// readable and writable after disposal.
    /// </summary>
    internal SequenceContext SequenceContext {
      get {
        DesignByContract.DbC.RequireNotDisposed(this, _Disposed);
        return _SequenceContext;
      }
    }

    internal int WaitingCounter {
      get { return _WaitingCounter; }
      set { _WaitingCounter = value; }
    }

    #endregion

    #region ########## constructors ##########

    internal SequenceSynchronization(SequenceContext context)
    {
      _SequenceContext = context;
      _WaitingCounter = 0;
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    ~SequenceSynchronization() {
      // The finalizer only marks the object disposed. It does not touch the managed context
      // reference.
      Dispose(false);
    }

    #endregion

    #region ########## methods ##########

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  
    /// <summary>
    /// A repeated call returns early. Only an explicit Dispose clears the context reference.
    /// </summary>
    private void Dispose(bool disposing) {

      if (_Disposed == true) {
        return;
      }

      if (disposing == true) {
        _SequenceContext = null;
      }

      _Disposed = true;
    }

    #endregion
  }
}
