using System;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.ApplicationModule {
	/// <summary>
	/// This module specific exceptions can be used by all Application Module type services
	/// that implement the default protocol of AMTypeHandlerService
	/// </summary>
	[Serializable]
	internal class UnknownDataObjectException : DataObjectException
	{
		/// <summary>
		/// This type keeps the full constructor set, including the (string, Exception) constructor
		/// that Clone creates instances through.
		/// </summary>
		public UnknownDataObjectException() { }
		public UnknownDataObjectException(string message) : base(message) { }
		public UnknownDataObjectException(string message, Exception innerException) : base(message, innerException) { }
		public UnknownDataObjectException(ExceptionClassification classification, string message) : base(classification, message) { }
		public UnknownDataObjectException(ExceptionClassification classification, string message, Exception innerException) : base(classification, message, innerException) { }

		protected UnknownDataObjectException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
