/*
 * Implements IAsyncResult by hand for operations whose outcome is either known when the object is
 * built or arrives later through ReportCompletion or ReportFailure. A lock guards the completion
 * flag, the result and the exception. A manual-reset event signals anyone waiting, and the
 * callback runs only after the outcome is stored. Result returns the value or rethrows the stored
 * failure, and Dispose releases the event.
 */
using Fdi.Frame;
using System;
using System.Threading;

namespace Fdi.Ui.Common.Utilities
{
	public class ManualAsyncResult<TResult> : IAsyncResult, IDisposable
	{
		private readonly object _lockObject;
		private readonly AsyncCallback _asyncCallback;
		private readonly object _asyncState;
		private readonly bool _completedSynchronously;
		private readonly ManualResetEvent _operationCompletedEvent;

		private bool _completed;
		private TResult _result;
		private Exception _exception;

		private ManualAsyncResult(AsyncCallback asyncCallback, object asyncState, bool completedSynchronously)
		{
			_lockObject = new object();
			_asyncCallback = asyncCallback;
			_asyncState = asyncState;
			// The synchronous constructors start out completed, with the event already signalled,
			// so waiting on AsyncWaitHandle returns at once.
			_completed = _completedSynchronously = completedSynchronously;
			_operationCompletedEvent = new ManualResetEvent(completedSynchronously);
		}

		public ManualAsyncResult(AsyncCallback asyncCallback, object asyncState)
			: this(asyncCallback, asyncState, false)
		{
		}

		public ManualAsyncResult(AsyncCallback asyncCallback, object asyncState, TResult resultOfSynchronousCompletion)
			: this(asyncCallback, asyncState, true)
		{
			_result = resultOfSynchronousCompletion;
			if (asyncCallback != null)
			{
				// The callback runs inside the constructor, before the caller gets the object
				// back; it receives this instance and can read Result straight away.
				asyncCallback(this);
			}
		}

		public ManualAsyncResult(AsyncCallback asyncCallback, object asyncState, Exception exceptionExceptionOfSynchronousCompletion)
			: this(asyncCallback, asyncState, true)
		{
			_exception = exceptionExceptionOfSynchronousCompletion;
			if (asyncCallback != null)
			{
				asyncCallback(this);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && _operationCompletedEvent != null)
			{
				_operationCompletedEvent.Dispose();
			}
		}

		public void ReportCompletion(TResult result)
		{
			lock (_lockObject)
			{
				_result = result;

				_completed = true;

				_operationCompletedEvent.Set();
			}

			// Runs after the lock is released; the flag and value are already stored, so a
			// callback that reads Result or IsCompleted sees the operation as complete.
			if (_asyncCallback != null)
				_asyncCallback(this);
		}

		public void ReportFailure(Exception exception)
		{
			lock (_lockObject)
			{
				_exception = exception;

				_completed = true;

				_operationCompletedEvent.Set();
			}

			if (_asyncCallback != null)
				_asyncCallback(this);
		}

		public TResult Result
		{
			get
			{
				lock (_lockObject)
				{
					// Before completion this throws rather than blocking, so callers that need to
					// block wait on AsyncWaitHandle first; for a failure, the stored exception
					// object is rethrown.
					if (!_completed)
						throw new System.InvalidOperationException("Result of asynchronous operation requested before completion");
					if (_exception != null)
						throw _exception;
					return _result;
				}
			}
		}

		#region IAsyncResult Members

		public AsyncCallback AsyncCallback
		{
			get { return _asyncCallback; }
		}

		public object AsyncState
		{
			get { return _asyncState; }
		}

		public System.Threading.WaitHandle AsyncWaitHandle
		{
			get { return _operationCompletedEvent; }
		}

		public bool CompletedSynchronously
		{
			get { return _completedSynchronously; }
		}

		public bool IsCompleted
		{
			get
			{
				lock (_lockObject)
				{
					return _completed;
				}
			}
		}

		#endregion
	}
}
