/*
 * Owns the inner DTM that the proxy forwards to. Create makes it from a ProgID through COM
 * activation, and Close disposes it and drops the reference. Callers reach it in three ways: the
 * untyped Dtm field, typed views made with as-casts that are null when an interface is missing,
 * and reflection calls by member name through Invoke. Every access dereferences the field, so
 * Create must succeed before any view or Invoke is used.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

using Jigfdt.Fdt100;
using Jigfdt.COMInterop;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;


namespace ZenbeFen.DtmTransparentProxy
{
    /// <summary>
    /// Container for InterpreterDTM.
    /// </summary>
    [ComVisible(false)]
    public sealed class InterpreterDtmContainer
    {
        /// <summary>
        /// This is the real DTM.
        /// </summary>
        private IDtm _InterpreterDtm;

        /// <summary>
        /// Reference runtime information.
        /// </summary>
        private RuntimeInformation _RuntimeInformation;

        /// <summary>
        /// Keeps the runtime state only so that Close can report disposal errors through its
        /// exceptions handler.
        /// </summary>
        public InterpreterDtmContainer(RuntimeInformation runtimeInformation)
        {
            _RuntimeInformation = runtimeInformation;
        }

        /// <summary>
        /// Release the object
        /// </summary>
        public void Close()
        {
            // A second Close finds the field null and does nothing.
            if(_InterpreterDtm != null)
            {
                IDisposable disposableObject = _InterpreterDtm as IDisposable;

                if(disposableObject != null)
                    try
                    {
                        // A failure while disposing is reported with show=true, propagate=false.
                        disposableObject.Dispose();
                    }
                    catch(Exception ex)
                    {
                        _RuntimeInformation.ExceptionsHandler.ProcessExceptionHandling(
                            System.Reflection.MethodBase.GetCurrentMethod(),
                            ex, true, false);
                    }

                // Cleared after the dispose attempt, so the views and Invoke no longer reach the
                // released object.
                _InterpreterDtm = null;
            }
        }

        /// <summary>
        /// Create a new object
        /// </summary>
        /// <param name="interpreterDtmProgId">
        /// Programmed ID of the DTM.
        /// </param>
        public void Create(
            string interpreterDtmProgId )
        {
            // Cleared first so that a failed activation cannot leave the previous object in place.
            _InterpreterDtm = null;

            // An unknown ProgID makes GetTypeFromProgID return null, and CreateInstance then
            // throws ArgumentNullException; nothing is caught here.
            object result = Activator.CreateInstance(
                Type.GetTypeFromProgID(interpreterDtmProgId));

            // An object that does not implement IDtm is disposed where possible and the field
            // stays null, so later calls fail on the null reference.
            _InterpreterDtm = result as IDtm;
            if(_InterpreterDtm == null)
            {
                IDisposable disposableResult = result as IDisposable;
                if(disposableResult != null)
                {
                    disposableResult.Dispose();
                }
            }

        }

        /// <summary>
        /// Calls a public instance method by name on the runtime type; for a COM object this goes
        /// through late binding. It throws if Create has not succeeded or the member does not
        /// exist.
        /// </summary>
        public object Invoke(string functionName, params object[] parameters)
        {
            Type type = _InterpreterDtm.GetType();
            return type.InvokeMember(
                functionName,
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null,
                _InterpreterDtm,
                parameters);
        }

        /// <summary>
        /// InvokeMember writes by-reference results back into the array's elements, so the caller
        /// reads out-values from the array it passed.
        /// </summary>
        public object Invoke(string functionName, ref object[] parameters)
        {
            Type type = _InterpreterDtm.GetType();
            return type.InvokeMember(
                functionName,
                BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public,
                null,
                _InterpreterDtm,
                parameters);
        }

        #region Typed object falvors of _FdtDtm.

        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IDtm Dtm
        {
            // The only view that is not cast; it is null exactly when no DTM was created or it has
            // been closed.
            get { return _InterpreterDtm; }
        }

        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IDtm2 Dtm2
        {
            // Each typed view is a fresh as-cast of the same object, so it is null whenever the
            // inner DTM lacks that interface.
            get { return _InterpreterDtm as IDtm2; }
        }

        public IDtmActiveXInformation DtmActiveXInformation
        {
            get { return _InterpreterDtm as IDtmActiveXInformation; }
        }

        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IDtmApplication DtmApplication
        {
            get { return _InterpreterDtm as IDtmApplication; }
        }
        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IDtmDocumentation DtmDocumentation
        {
            get { return _InterpreterDtm as IDtmDocumentation; }
        }
        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IDtmInformation DtmInformation
        {
            get { return _InterpreterDtm as IDtmInformation; }
        }
        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IDtmInformation2 DtmInformation2
        {
            get { return _InterpreterDtm as IDtmInformation2; }
        }

        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IDtmParameter DtmParameter
        {
            get { return _InterpreterDtm as IDtmParameter; }
        }

        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IFdtCommunicationEvents FdtCommunicationEvents
        {
            get { return _InterpreterDtm as IFdtCommunicationEvents; }
        }

        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IFdtEvents FdtEvents
        {
            get { return _InterpreterDtm as IFdtEvents; }
        }

        /// <summary>
        /// IFDT12Dtm
        /// </summary>
        public IFdtFunctionBlockData FdtFunctionBlockData
        {
            get { return _InterpreterDtm as IFdtFunctionBlockData; }
        }

        /// <summary>
        /// IDtmGuiMessageConnectorProvider
        /// </summary>
        public IGuiMessageConnectorProvider GuiMessageConnectorProvider
        {
            get { return _InterpreterDtm as IGuiMessageConnectorProvider; }
        }

        /// <summary>
        /// IDtmOnlineParameter
        /// </summary>
        public IDtmOnlineParameter DtmOnlineParameter
        {
            get { return _InterpreterDtm as IDtmOnlineParameter; }
        }

        /// <summary>
        /// UCOMIPersistStreamInit
        /// </summary>
        public UCOMIPersistStreamInit UcomiPersistStreamInit
        {
            // The proxy's persistence members all go through this view.
            get { return _InterpreterDtm as UCOMIPersistStreamInit; }
        }

        #endregion Typed object falvors of _FdtDtm.

        #region Public Functions

        /// <summary>
        /// List of mapping public function names to call. Master does not support GetChannels.
        /// </summary>
        [ComVisible(false)]
        internal struct PublicFunction
        {
            /// <summary>
            /// Member names passed to Invoke for late-bound calls to the inner DTM.
            /// </summary>
            public const string GetChannels = "GetChannels";

            public const string CloseControlModule = "CloseControlModule";

            public const string GetSearchPaths = "GetSearchPaths";

            public const string CreateControlModule = "CreateControlModule";

            public const string InitializeControlModule = "InitializeControlModule";
        }

        #endregion

    }
}
