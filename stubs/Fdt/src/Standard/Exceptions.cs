// Stands in for: FDT 2 .NET standard, the FDT exceptions (namespace Fdt).
namespace Fdt
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Base of the FDT exceptions.</summary>
    [Serializable]
    public class FdtException : Exception
    {
        public FdtException() { }
        public FdtException(string message) : base(message) { }
        public FdtException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>An operation failed; the cause is the inner exception.</summary>
    [Serializable]
    public class FdtOperationFailedException : FdtException
    {
        public FdtOperationFailedException() { }
        public FdtOperationFailedException(string message) : base(message) { }
        public FdtOperationFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtOperationFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>The exception this failure wraps (through nested failures), or this one when it wraps none.</summary>
        public Exception GetOriginalException()
        {
            Exception exception = this;
            while (exception is FdtOperationFailedException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            return exception;
        }
    }

    [Serializable]
    public class FdtArgumentException : FdtException
    {
        public FdtArgumentException() { }
        public FdtArgumentException(string message) : base(message) { }
        public FdtArgumentException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtArgumentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtCancelException : FdtException
    {
        public FdtCancelException() { }
        public FdtCancelException(string message) : base(message) { }
        public FdtCancelException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtCancelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtCannotCloseUiException : FdtException
    {
        public FdtCannotCloseUiException() { }
        public FdtCannotCloseUiException(string message) : base(message) { }
        public FdtCannotCloseUiException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtCannotCloseUiException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtCommitTransactionFailedException : FdtException
    {
        public FdtCommitTransactionFailedException() { }
        public FdtCommitTransactionFailedException(string message) : base(message) { }
        public FdtCommitTransactionFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtCommitTransactionFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtCommunicationErrorException : FdtException
    {
        public FdtCommunicationErrorException() { }
        public FdtCommunicationErrorException(string message) : base(message) { }
        public FdtCommunicationErrorException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtCommunicationErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtConfigurationErrorException : FdtException
    {
        public FdtConfigurationErrorException() { }
        public FdtConfigurationErrorException(string message) : base(message) { }
        public FdtConfigurationErrorException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtConfigurationErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtConnectRefusedException : FdtException
    {
        public FdtConnectRefusedException() { }
        public FdtConnectRefusedException(string message) : base(message) { }
        public FdtConnectRefusedException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtConnectRefusedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtConnectionAbortedException : FdtException
    {
        public FdtConnectionAbortedException() { }
        public FdtConnectionAbortedException(string message) : base(message) { }
        public FdtConnectionAbortedException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtConnectionAbortedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtDeviceTypeNotSupportedException : FdtException
    {
        public FdtDeviceTypeNotSupportedException() { }
        public FdtDeviceTypeNotSupportedException(string message) : base(message) { }
        public FdtDeviceTypeNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtDeviceTypeNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtFunctionUpdateException : FdtException
    {
        public FdtFunctionUpdateException() { }
        public FdtFunctionUpdateException(string message) : base(message) { }
        public FdtFunctionUpdateException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtFunctionUpdateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtInvalidDataObjectException : FdtException
    {
        public FdtInvalidDataObjectException() { }
        public FdtInvalidDataObjectException(string message) : base(message) { }
        public FdtInvalidDataObjectException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtInvalidDataObjectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtInvalidReferenceException : FdtException
    {
        public FdtInvalidReferenceException() { }
        public FdtInvalidReferenceException(string message) : base(message) { }
        public FdtInvalidReferenceException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtInvalidReferenceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtInvalidStateException : FdtException
    {
        public FdtInvalidStateException() { }
        public FdtInvalidStateException(string message) : base(message) { }
        public FdtInvalidStateException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtInvalidStateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtInvalidValueException : FdtException
    {
        public FdtInvalidValueException() { }
        public FdtInvalidValueException(string message) : base(message) { }
        public FdtInvalidValueException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtInvalidValueException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtItemNotFoundException : FdtException
    {
        public FdtItemNotFoundException() { }
        public FdtItemNotFoundException(string message) : base(message) { }
        public FdtItemNotFoundException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtItemNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtLockDatasetException : FdtException
    {
        public FdtLockDatasetException() { }
        public FdtLockDatasetException(string message) : base(message) { }
        public FdtLockDatasetException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtLockDatasetException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtOperationCancelledException : FdtException
    {
        public FdtOperationCancelledException() { }
        public FdtOperationCancelledException(string message) : base(message) { }
        public FdtOperationCancelledException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtOperationCancelledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class FdtXmlTransformationException : FdtException
    {
        public FdtXmlTransformationException() { }
        public FdtXmlTransformationException(string message) : base(message) { }
        public FdtXmlTransformationException(string message, Exception innerException) : base(message, innerException) { }
        protected FdtXmlTransformationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
