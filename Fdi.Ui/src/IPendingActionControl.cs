/*
 * Closes a pending-action control asynchronously; EndClose takes the IAsyncResult that BeginClose
 * returned.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fdi.Ui
{
    public interface IPendingActionControl
    {
        IAsyncResult BeginClose( AsyncCallback callback, object asyncState );
        void EndClose( IAsyncResult asyncResult );
    }
}
