using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions {
	/// <summary>
	/// Base class for all BrinoLin exceptions
	/// </summary>
	/// <remarks>
	/// The BrinoLin Exceptions will be transported through BrinoLin_AppServer and BrinoLin_AppClient.
	/// Therefore the exceptions have te be serializable and the client must be able to receive
	/// all exceptions derived from this base class as well as instances of the base class itself.
	/// The BrinoLin_AppClient will get the objects for registering the must known BrinoLin Exceptions via
	/// attribute. 
	/// This encapsulated in the BrinoLin exception class hierachy. The module and host exceptions are
	/// abstract and managed by the BrinoLin client. All type and module specific exceptions must
	/// derived from this bsae class.
	/// </remarks>
	[Serializable]
	internal class BrinoLinException : System.ApplicationException, System.ICloneable
	{
		/// <summary>
		/// classification property helper
		/// </summary>
		/// <remarks>
		/// This field is also used by sericalization/deserialization
		/// </remarks>
		internal ExceptionClassification _Classification = DefaultClassification;
		/// <summary>
		/// The classification is stored under this key as an int; GetObjectData and the
		/// serialization constructor must keep using the same key.
		/// </summary>
		private const string ClassificationSerializationKey = "Classification";
		
		// BrinoLin Exception Constants
		protected const ExceptionClassification DefaultClassification = ExceptionClassification.Error;

		/// <summary>
		///  Singleton Instance of the BrinoLinException with classification success
		/// </summary>
		public static readonly BrinoLinException Success = new BrinoLinException(ExceptionClassification.Success, "this is the singleton instance to mark Success not Error");

		/// <summary>
		/// Tests if the exception is the singleton success instance
		/// </summary>
		/// <returns><code>true</code> if the exception is the singleton instance representing success</returns>
		public bool IsSuccess()
		{
			// Any instance classified as Success counts, not just the shared Success singleton.
			return (Classification == ExceptionClassification.Success);
		}

		/// <summary>
		/// Classification property
		/// </summary>
		/// <value>Traget Classification</value>
		public ExceptionClassification Classification
		{
			get { return _Classification; }
		}
		/// <summary>
		/// classification property helper
		/// </summary>
		/// <param name="classification">target classification</param>
		protected void SetClassification(ExceptionClassification classification)
		{
			_Classification = classification;
		}
		/// <summary>
		/// public Constructor for BrinoLinException
		/// </summary>
		public BrinoLinException() : base()
		{
		}

		/// <summary>
		/// public Constructor for BrinoLinException
		/// </summary>
		/// <param message="message">a child exception message that should be passed to the sever and back to the client. This
		/// allows messages to be propogated between "server" and "client" </param>
		public BrinoLinException(string message) : base(message)
		{
		}


		/// <summary>
		/// public Constructor for BrinoLinException
		/// </summary>
		/// <param name="message">a child exception message that should be passed to the sever and back to the client. This
		/// allows messages to be propogated between "server" and "client" </param>
		/// <param name="innerException">The EXACT class of the exception that caused this exception will be returned to the client</param>
		public BrinoLinException(string message, Exception innerException) : base(message, innerException)
		{
		}
		/// <summary>
		/// public Constructor for BrinoLinException
		/// </summary>
		/// <param name="classification">The classification aka intended source of the exception</param>
		/// <param name="message">a child exception message that should be passed to the sever and back to the client. This
		/// allows messages to be propogated between "server" and "client" </param>
		public BrinoLinException(ExceptionClassification classification, string message) : base(message)
		{
			// The classification is set after the base constructor, overriding the Error default
			// from the field initializer.
			SetClassification(classification);
		}

		/// <summary>
		/// public Constructor for BrinoLinException
		/// </summary>
		/// <param name="classification">The classification aka intended source of the exception</param>
		/// <param name="message">a child exception message that should be passed to the sever and back to the client. This
		/// allows messages to be propogated between "server" and "client" </param>
		/// <param name="innerException">The EXACT class of the exception that caused this exception will be returned to the client</param>
		public BrinoLinException(ExceptionClassification classification, string message, Exception innerException) : base(message, innerException)
		{
			SetClassification(classification);
		}

		
		/// <summary>
		/// Serialization Constructor for BrinoLinException
		/// </summary>
		protected BrinoLinException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// This read expects the Classification entry written by GetObjectData; data serialized
			// without it cannot be read here.
			_Classification = ((ExceptionClassification)(info.GetInt32(ClassificationSerializationKey)));
		}

		/// <summary>
		/// GetObjectData method
		/// </summary>
		/// <remarks>
		/// This method will add values to the serialized object
		/// </remarks>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The classification is stored as an int, so enum values must keep their numbers to
			// round-trip.
			info.AddValue((ClassificationSerializationKey), (int)_Classification);
		}




		///<summary>
		///
		///	Clone method
		///
		/// </summary>
		/// <remarks>
		/// This method is used by the BrinoLin_AppClient Proxy templates to create exception objects with the same values as the remote object
		/// </remarks>
		public object Clone()
		{
			// create my exception
			BrinoLinException clonedEx = (Activator.CreateInstance(GetType(), (object[])(new object[] { Message, InnerException })) as BrinoLinException);
			
			// set the same classification as the source exception
			clonedEx.SetClassification(Classification);

			//return the custom exception
			return clonedEx;
		}

		// BrinoLin EqualityHelpers
		public override int GetHashCode()
		{
			// Message is hashed directly, so a null message would throw here.
			int hash = _Classification.GetHashCode() ^ Message.GetHashCode();
			if ((InnerException != null)) {
				hash = hash ^ InnerException.GetHashCode();
			}
			return hash;
		}

		/// <summary>
		///  IEquatable.Equals method implementation
		/// </summary>
		/// <remarks>
		/// BrinoLinExceptions do not share all base class members content. Therefore they have
		/// to implement custom Equals methods.
		/// </remarks>
		public override bool Equals(object obj)
		{
			bool isEqual = false;
			if ((this == obj)) {
				isEqual = true;
			}
			else {
				BrinoLinException otherException = obj as BrinoLinException;
				// wrong Type or message and/or classification not equal leave the result false
				if (((otherException != null) && (_Classification == otherException._Classification) && (Message == otherException.Message))) {
					// Inner exceptions are compared only when the own inner exception is a
					// BrinoLinException; any other inner exception, or a different one on the other
					// side, does not affect equality.
					if (((InnerException != null) && (InnerException is BrinoLinException))) {
						// my inner exception is a BrinoLinException too
						isEqual = InnerException.Equals(otherException.InnerException);
					}
					else {
						// default for Equal if nothing up to now is a mismatch
						isEqual = true;
					}
				}
			}
			return isEqual;
		}

		/// <summary>
		/// ToString method
		/// </summary>
		/// <remarks>
		/// If the exception is classified as success then return the string "&lt;SUCCEES&gt;"
		/// otherwise build and return a string consisting of the exception info intended to be used
		/// for tracing and debugging
		/// </remarks>
		public override string ToString()
		{
			string traceString;
			if ((Classification == ExceptionClassification.Success)) {
				// Success instances print a fixed marker instead of a stack trace.
				traceString = "<SUCCEES>";
			}
			else {
				traceString = base.ToString();
			}


			return traceString;
		}
	}
}
