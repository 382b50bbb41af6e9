using System;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions.ApplicationModule {
	/// <summary>
	/// This exceptions can be used as default exception to be returned by all data objects
	/// </summary>
	[Serializable]
	internal class TypeException : DataObjectException
	{
		/// <summary>
		/// Clone in BrinoLinException needs a public (string, Exception) constructor, which this
		/// type provides.
		/// </summary>
		public TypeException() { }
		public TypeException(string message) : base(message) { }
		public TypeException(string message, Exception innerException) : base(message, innerException) { }
		public TypeException(ExceptionClassification classification, string message) : base(classification, message) { }
		public TypeException(ExceptionClassification classification, string message, Exception innerException) : base(classification, message, innerException) { }

		protected TypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
