using System;
using Fdt.Exceptions;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Exceptions;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging;

using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.AsynchronousExecution.Implementation
{
	/// <summary>
	/// Stores one unhandled sequence exception until it is caught, rethrown, or passed straight to
	/// a subscriber.
	/// </summary>
	internal class SequenceExceptionsHandler
	{
		public event UnhandledExceptionEventHandler OnUnhandledException = null;

		/// <summary>
		/// Internal handler of delegate for unhandled exception.
		/// </summary>
		public delegate void UnhandledExceptionEventHandler (SequenceContext context, Exception exception);
	
		private SequenceContext _Context = null;
		private Exception _UnhandledException = null;
	
		/// <summary>
		/// Initializes the very first context
		/// </summary>
		internal SequenceExceptionsHandler(SequenceContext context)
		{
			DbC.RequireParameterNotNull (this, context);
			_Context = context;
		}

		/// <summary>
		/// Initializes function's context
		/// </summary>
		protected SequenceExceptionsHandler(SequenceContext context, int dummy)
		{
			DbC.RequireParameterNotNull (this, context);
			_Context = context;
		}

		internal Exception UnhandledException
		{
			get 
			{
				return UnhandledExceptionInt;
			}
			set
			{
				UnhandledExceptionInt = value;
			}
		}

		#region IExceptionHandler members
		/// <summary>
		/// Access to unhandled exception.
		/// </summary>
		protected Exception UnhandledExceptionInt
		{
			get 
			{
				return _UnhandledException;
			}
			set
			{
				// A second exception while one is pending fails the assertion instead of replacing
				// it.
				DbC.Assert (this, UnhandledException == null, 
					"An attempt to overwrite an unhandled sequence exception in the sequence with a new one", 
					UnhandledException);
				// With a subscriber the exception is handed over and never stored, so Catch and
				// Rethrow then find nothing.
				if (OnUnhandledException != null)
				{
					if (value != null) 
					{
						OnUnhandledException (_Context, value);
					}
					_UnhandledException = null;
				}
				else
				{
					_UnhandledException = value;
				}
			}
		}	//	UnhandledExceptionInt

		/// <summary>
		/// Returns the last unhandled exception if occured, otherwise null.
		/// </summary>
		public Exception Catch ()
		{
			Exception	exception = _UnhandledException;
			_UnhandledException = null;
			return exception;
		}	//	Catch()

		/// <summary>
		/// Returns the last unhandled exception of specified type if occured, otherwise null.
		/// </summary>
		public Exception Catch (Type type)
		{
			Exception	exception = _UnhandledException;
			if (exception != null)
			{
				Type	exceptionType = exception.GetType();
				// Matches the type itself or a subclass; otherwise the exception stays pending and
				// null is returned.
				if ((exceptionType == type) || exceptionType.IsSubclassOf (type))
				{
					_UnhandledException = null;
				}
				else
				{
					exception = null;
				}
			}
			return exception;
		}	//	Catch()


		/// <summary>
		/// Returns the last unhandled BrinoLinException if occured, 
		/// otherwise Success.
		/// </summary>
		public BrinoLinException CatchBrinoLin ()
		{
			BrinoLinException	csException = _UnhandledException as BrinoLinException;
			if (csException!=null)
			{
				_UnhandledException = null;
			}
			if (csException == null)
			{
				// Without a pending BrinoLinException the caller gets Success; any other pending
				// exception stays in place.
				csException = BrinoLinException.Success;
			}
			return csException;
		}	//	CatchBrinoLin()

		/// <summary>
		/// Throws unhandled exception if occured.
		/// </summary>
		public void Rethrow ()
		{
			Exception	exception = _UnhandledException;
			_UnhandledException = null;
			if (exception != null)
			{
				if (exception is BrinoLinException)
				{
					// Throws a copy so the stored instance's stack trace is not overwritten.
					exception = (exception as BrinoLinException).Clone() as Exception;
				}
				else
				{
					// Requires the exception type to have a (string, Exception) constructor; the
					// original becomes the inner exception.
					exception = Activator.CreateInstance (exception.GetType(), 
													new object [] {exception.Message, exception}) as Exception;
				}
				throw exception;				
			}
		}	//	Rethrow()

		/// <summary>
		/// Throws unhandled exception converting it to specified type with specified 
		/// message and inner exception.
		/// </summary>
		public void Rethrow (System.Type exceptionType, string message)
		{
			Exception	exception = _UnhandledException;
			_UnhandledException = null;
			if (exception != null)
			{
				// A BrinoLinException target wrapping a BrinoLinException keeps the original
				// Classification; otherwise a (string, Exception) constructor must exist.
				if (exceptionType.IsSubclassOf (typeof (BrinoLinException)) 
					&& exception is BrinoLinException)
				{
					exception = Activator.CreateInstance (exceptionType, 
						new object [] {(exception as BrinoLinException).Classification,
							message, exception}) as BrinoLinException;
				}
				else
				{
					exception = Activator.CreateInstance (exceptionType, 
													new object [] {message, exception}) as Exception;
				}
				throw exception;				
			}
		}	//	Rethrow()

		/// <summary>
		/// Returns if there was an exception occured that was not handled.
		/// </summary>
		public bool IsExceptionRaised ()
		{
			return _UnhandledException != null;
		}	//	IsExceptionRaised()
		#endregion
	} // class SequenceExceptionsHandler
}
