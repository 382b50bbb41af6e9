/*
 * Exception types that the DbC helper throws for failed contract checks when UseAssertions is
 * false: Require and the RequireXxx checks throw PreconditionException, Ensure throws
 * PostconditionException, Invariant throws InvariantException, and Assert and Fail throw
 * AssertionException. All four derive from the abstract DesignByContractException, which sits on
 * System.ApplicationException and not on BrinoLinException, so they carry no classification and a
 * catch for BrinoLinException does not catch them.
 */
using System;
using System.Runtime.Serialization;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract
{
	/// <summary>
	/// This exception class is the base class for all DbC exception in BrinoLin
	/// </summary>
	[Serializable]
	internal abstract class DesignByContractException : System.ApplicationException
	{
		/// <summary>
		/// Deserialization constructor; it only chains to the base, because these types add no
		/// fields of their own.
		/// </summary>
		protected DesignByContractException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		protected DesignByContractException() : base()
		{
		}
		protected DesignByContractException(string message) : base(message)
		{
		}
		protected DesignByContractException(string message, System.Exception inner) : base(message, inner)
		{
		}
	}

	// Preconditions
	[Serializable]
	internal class PreconditionException : DesignByContractException
    {
		protected PreconditionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public PreconditionException() : base()
		{
		}
		public PreconditionException(string message) : base(message)
		{
		}
		public PreconditionException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	// Postconditions
	[Serializable]
	internal class PostconditionException : DesignByContractException
    {
		protected PostconditionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public PostconditionException() : base()
		{
		}

		public PostconditionException(string message) : base(message)
		{
		}

		public PostconditionException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	// invariants
	[Serializable]
	internal class InvariantException : DesignByContractException
	{
		protected InvariantException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public InvariantException() : base()
		{
		}

		public InvariantException(string message) : base(message)
		{
		}

		public InvariantException(string message, Exception inner) : base(message, inner)
		{
		}
	}



	// asserts
	[Serializable]
	internal class AssertionException : DesignByContractException
	{
		/// <summary>
		/// Fail without an exception type also ends up here, since it forwards to Assert with a
		/// false condition.
		/// </summary>
		protected AssertionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		public AssertionException() : base()
		{
		}

		public AssertionException(string message) : base(message)
		{
		}

		/// <summary>
		/// DbC.Assert with a failed BrinoLinException result uses this constructor, passing that
		/// result as the inner exception.
		/// </summary>
		public AssertionException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
