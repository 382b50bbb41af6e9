using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Fdi.Dtm.Ui;
using Fdi.Ui.Common;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui
{
	/// <summary>
	/// Encapsulates pending actions or dynamics coming from the server to be handled by the UAP.
	/// </summary>
	public interface IPendingAction
	{
		/// <summary>
		/// Starts handling the server action identified by actionRequestUid; the caller must later
		/// report completion through ActionExecutionFinished.
		/// </summary>
		IAsyncResult BeginHandleActionRequest(
            string actionRequestUid,
			IEditContext editContext,
			Fdi.Frame.TraceEventTypes traceLevel,
            Context context,
			ViewsFactory customViewFactory,
			AsyncCallback asyncCallback,
			object asyncState );

		/// <summary>
		/// Completes the call begun by BeginHandleActionRequest and returns its string result; pass
		/// the IAsyncResult that call returned.
		/// </summary>
		string EndHandleActionRequest( IAsyncResult asyncResult );

		/// <summary>
		/// Shows an error message asynchronously; pair it with EndShowError.
		/// </summary>
		IAsyncResult BeginShowError( string errorMessage,
			AsyncCallback asyncCallback,
			object asyncState );

		void EndShowError( IAsyncResult asyncResult );

        /// <summary>
        /// Event raised when user requests server to abort the current
        /// execution of action(s), which requires that IPendingAction service acknowledge the request. 
        /// </summary>
        event EventHandler AbortRequestedByUser;

        /// <summary>
        /// Called by module that initiated BeginHandleActionRequest to let IPendingAction service 
        /// know that execution is finished.
        /// </summary>
        /// <param name="executionSucceeded"></param>
        void ActionExecutionFinished( bool executionSucceeded );
	}
}
