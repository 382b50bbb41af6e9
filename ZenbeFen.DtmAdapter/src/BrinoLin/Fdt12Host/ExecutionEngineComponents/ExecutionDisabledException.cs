using System;

using ZenbeFen.DtmAdapter.BrinoLin.Components.ComponentConnection.Contract.Communication.AccessPoint.Tags;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Utils.Xml;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DtmSemantic;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
    /// <summary>
    /// Exception that indicates an error in the execution engine.
    /// Needed to make a potential security-related issue explicit.
    /// </summary>
    [Serializable]
    internal sealed class ExecutionDisabledException : ExecutionEngineException
    {
        /// <summary>
        /// Constructs the exception.
        /// </summary>
        public ExecutionDisabledException(String message)
            : base(message)
        {
            // void
        }

        /// <summary>
        /// Constructs the exception.
        /// </summary>
        public ExecutionDisabledException(String message, Exception innerException)
            : base(message, innerException)
        {
            // void
        }

        /// <summary>
        /// Constructs the exception.
        /// </summary>
        public ExecutionDisabledException(ExceptionClassification classification, String message)
            : base(classification, message)
        {
            // void
        }

        /// <summary>
        /// Constructs the exception.
        /// </summary>
        public ExecutionDisabledException(ExceptionClassification classification, String message, Exception innerException)
            : base(classification, message, innerException)
        {
            // void
        }
    }
}
