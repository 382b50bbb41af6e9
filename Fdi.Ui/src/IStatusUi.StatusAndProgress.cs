/*
 * Shows status by code or text, reports progress, and signals progress cancellation requests.
 */
using System;

namespace Fdi.Ui
{
	public interface IStatusUi
	{
		void ShowStatus( StatusCode statusCode, params string[] arguments );
		void ShowStatus( string statusText );

		void UpdateProgress( bool isIndeteminante, int percentage );

		event EventHandler ProgressCancelRequested;

	}
}
