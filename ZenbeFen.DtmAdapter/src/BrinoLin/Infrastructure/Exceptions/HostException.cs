using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions {
	/// <summary>
	/// This type only gives the exception kind a distinct name; classification handling comes
	/// entirely from BrinoLinException.
	/// </summary>
	[Serializable]
	internal class HostException : BrinoLinException
	{
		public HostException() { }
		public HostException(string message) : base(message) { }
		public HostException(string message, Exception innerException) : base(message, innerException) { }
		public HostException(ExceptionClassification classification, string message) : base(classification, message) { }
		public HostException(ExceptionClassification classification, string message, Exception innerException) : base(classification, message, innerException) { }

		/// <summary>
		/// Kept so the type can be rebuilt when it is deserialized.
		/// </summary>
		protected HostException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
