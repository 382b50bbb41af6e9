/*
 * Concrete module exception whose public constructors mirror ApplicationModuleException, so code
 * can throw it directly.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.ApplicationModule {
	[Serializable]
	internal class ModuleStatemachineException : ApplicationModuleException
	{
		public ModuleStatemachineException() { }
		public ModuleStatemachineException(string message) : base(message) { }
		/// <summary>
		/// BrinoLinException.Clone recreates the exception through this public (string, Exception)
		/// constructor and then copies the classification separately.
		/// </summary>
		public ModuleStatemachineException(string message, Exception innerException) : base(message, innerException) { }
		public ModuleStatemachineException(ExceptionClassification classification, string message) : base(classification, message) { }
		public ModuleStatemachineException(ExceptionClassification classification, string message, Exception innerException) : base(classification, message, innerException) { }

		/// <summary>
		/// Needed for deserialization; it chains to the base, which reads back the stored
		/// classification.
		/// </summary>
		protected ModuleStatemachineException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
