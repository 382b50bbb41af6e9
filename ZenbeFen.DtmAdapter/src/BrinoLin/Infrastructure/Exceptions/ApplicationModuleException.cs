/*
 * Concrete base for application-module errors; DataObjectException, BaseServicesException and
 * ModuleStatemachineException derive from it.
 */
using System;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions {
	[Serializable]
	internal class ApplicationModuleException : BrinoLinException
	{
		/// <summary>
		/// All constructors only forward to BrinoLinException; without a classification argument the
		/// classification stays Error.
		/// </summary>
		public ApplicationModuleException() { }
		public ApplicationModuleException(string message) : base(message) { }
		public ApplicationModuleException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// The classification set here survives serialization and Clone and alone decides
		/// IsSuccess, so passing Success makes this instance count as a success.
		/// </summary>
		public ApplicationModuleException(ExceptionClassification classification, string message) : base(classification, message) { }
		public ApplicationModuleException(ExceptionClassification classification, string message, Exception innerException) : base(classification, message, innerException) { }

		/// <summary>
		/// Chains to BrinoLinException, which reads the classification key.
		/// </summary>
		protected ApplicationModuleException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
