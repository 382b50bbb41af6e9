using System;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution
{    
    /// <summary>
    /// Defines all CoRoutine and threading related attributes for sequence function.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    internal sealed class SequenceImplementationFoundAttribute : System.Attribute {
        #region ##### fields #####

        /// <summary>
        /// Read by SequenceContextInformation.SequenceFunction, which requires exactly one such
        /// attribute on the method. This value replaces the synchronization type the context was
        /// created with.
        /// </summary>
        private SequenceSynchronizationType _SequenceSynchronizationType;
        #endregion // fileds

        #region <<<<< Properties >>>>>

        public SequenceSynchronizationType SequenceSynchronizationType {
            get { return _SequenceSynchronizationType; }
        }
        #endregion

        #region ====== Constructors ======

        /// <summary>
        /// Creates a new default instance of this class.
        /// </summary>
        public SequenceImplementationFoundAttribute() {
            // Without an argument, no synchronization is required.
            _SequenceSynchronizationType = SequenceSynchronizationType.NotRequired;
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public SequenceImplementationFoundAttribute(SequenceSynchronizationType sequenceSynchronizationType) {
            _SequenceSynchronizationType = sequenceSynchronizationType;
        }
        #endregion // construcotrs
    } // class SequenceImplementationFoundAttribute
} // namespace 
