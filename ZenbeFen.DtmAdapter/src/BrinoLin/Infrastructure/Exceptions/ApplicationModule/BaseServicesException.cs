/*
 * Abstract base for service-call errors of an application module; it adds only a default message
 * for the constructor that takes just a classification.
 */
using System;
using System.Runtime.Serialization;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.ApplicationModule {
	[Serializable]
	internal abstract class BaseServicesException : ApplicationModuleException
	{
		/// <summary>
		/// These constructors are protected, so a concrete subclass needs its own public (string,
		/// Exception) constructor, because BrinoLinException.Clone builds the copy from GetType()
		/// through Activator.
		/// </summary>
		protected BaseServicesException() { }


		protected BaseServicesException(string message) : base(message) { }


		protected BaseServicesException(string message, Exception innerException) : base(message, innerException) { }


		/// <summary>
		/// The literal here has the same text as DefaultMessage, so changing one of them does not
		/// change the other.
		/// </summary>
		protected BaseServicesException(ExceptionClassification classification) : base(classification, "An error occurred during the service call.") { }
		protected BaseServicesException(ExceptionClassification classification, string message) : base(classification, message) { }
		protected BaseServicesException(ExceptionClassification classification, string message, Exception innerException) : base(classification, message, innerException) { }


		protected const string DefaultMessage = "An error occurred during the service call.";

		protected BaseServicesException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
