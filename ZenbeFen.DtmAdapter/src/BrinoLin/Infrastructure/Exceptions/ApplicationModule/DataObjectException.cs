/*
 * Abstract base shared by TypeException and UnknownDataObjectException; unlike
 * BaseServicesException, it has no constructor that takes only a classification.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.ApplicationModule {
	[Serializable]
	internal abstract class DataObjectException : ApplicationModuleException
	{
		protected DataObjectException() { }
		protected DataObjectException(string message) : base(message) { }
		protected DataObjectException(string message, Exception innerException) : base(message, innerException) { }
		protected DataObjectException(ExceptionClassification classification, string message) : base(classification, message) { }
		protected DataObjectException(ExceptionClassification classification, string message, Exception innerException) : base(classification, message, innerException) { }

		/// <summary>
		/// The classification comes back through BrinoLinException's serialization constructor,
		/// which reads it as an integer under the key "Classification".
		/// </summary>
		protected DataObjectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
