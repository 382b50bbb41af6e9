using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Fdi.Frame;
using Fdi.Dtm.Ui;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel;

namespace Fdi.Ui
{
    /// <summary>
    /// Renders a UID: menu navigation, layout, status UI and trace level, closed asynchronously.
    /// </summary>
    public interface IUidRenderer
    {

		/// <summary>
		/// Returns the user interface element that is visually rendered as left-most navigation UI of UID. 
		/// </summary>
		FrameworkElement MenuTreeView { get;  }

		/// <summary>
		/// Returns true if this UID is modal.
		/// </summary>
		bool IsModal { get; }

		/// <summary>
		/// Get or set the trace level of the current UID.
		/// </summary>
		TraceEventTypes TraceLevel { get; set; }
		
		/// <summary>
		/// Returns the the object that allows changing the content of the status UI 
		/// associated with this UID.
		/// </summary>
		IStatusUi StatusUi { get; set; }

		/// <summary>
		/// View model of the root menu shown in the navigation tree.
		/// </summary>
		IRootMenuViewModel RootMenuViewModel { get; }
        /// <summary>
        /// View model of the layout shown for the selected menu.
        /// </summary>
        ILayoutViewModelBase LayoutViewModel { get; }

        /// <summary>
        /// Closure of UID.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="asyncState"></param>
        /// <param name="uiCancelled">
        /// <para>
        /// True if this method is called through user interactions.
        /// </para>
        /// <para>
        /// False if this method is called by interactions other than user ones, for example, communication timeout or error.
        /// </para>
        /// </param>
        /// <returns></returns>
        IAsyncResult BeginClose(bool uiCancelled, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes BeginClose; pass the IAsyncResult it returned.
        /// </summary>
        void EndClose(IAsyncResult asyncResult);

        /// <summary>
        /// Raised for exceptions that are not handled inside the renderer, so the host can react to
        /// them.
        /// </summary>
        event UnhandledExceptionEventHandler UnhandledException;
    }
}
