using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{    
    /// <summary>
    /// Defines all CoRoutine and threading related attributes for sequence function.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    internal sealed class ManualLocalVariablesStorageAttribute : System.Attribute {
        #region ====== Constructors ======

        /// <summary>
        /// Creates a new default instance of this class.
        /// </summary>
        public ManualLocalVariablesStorageAttribute() {
        }
        #endregion // construcotrs
    } // class ManualLocalVariablesStorageAttribute
} // namespace 
