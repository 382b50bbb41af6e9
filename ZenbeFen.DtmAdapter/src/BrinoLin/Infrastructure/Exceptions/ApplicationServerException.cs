/*
 * Server-side exception kind that sits beside ApplicationModuleException directly under
 * BrinoLinException and adds nothing of its own.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions {
	[Serializable]
	internal class ApplicationServerException : BrinoLinException
	{
		public ApplicationServerException() { }
		public ApplicationServerException(string message) : base(message) { }
		public ApplicationServerException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// BrinoLinException.Equals compares only classification, message and a BrinoLinException
		/// inner exception, not the runtime type, so this and an ApplicationModuleException with
		/// the same values compare equal.
		/// </summary>
		public ApplicationServerException(ExceptionClassification classification, string message) : base(classification, message) { }
		public ApplicationServerException(ExceptionClassification classification, string message, Exception innerException) : base(classification, message, innerException) { }

		protected ApplicationServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
