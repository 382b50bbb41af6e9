using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{    
    /// <summary>
    /// Defines all CoRoutine and threading related attributes for sequence function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class SynchronousExecutionAllowedAttribute : Attribute
    {
        #region ====== Constructors ======

        /// <summary>
        /// Creates a new default instance of this class.
        /// </summary>
        public SynchronousExecutionAllowedAttribute()
        {
        }
        #endregion // construcotrs
    } // class SynchronousExecutionAllowedAttribute
} // namespace
