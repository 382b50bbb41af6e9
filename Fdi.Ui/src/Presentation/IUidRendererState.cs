using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel;
using Fdi.Ui.ViewModel.Layout;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using MenuT = Fdi.Ui.DataModel.MenuT;

namespace Fdi.Ui.Presentation
{
    /// <summary>
    /// Contains all renderer properties and state that are not specific to a UID content, such as a
    /// window, tab, etc.
    /// </summary>
    internal interface IUidRendererState : IStatusUi, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the UI Dispatcher.
        /// </summary>
        /// <value> The dispatcher. </value>
        Dispatcher Dispatcher { get;}

        /// <summary>
        /// Gets the trace.
        /// </summary>
        /// <value> The trace. </value>
        ITrace Trace { get; }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value> The context. </value>
        Context Context { get; }

        /// <summary>
        /// Gets information describing the current country.
        /// </summary>
        /// <value> Information describing the current country. </value>
        RegionInfo CurrentCountry { get; }
        /// <summary>
        /// Gets the current culture.
        /// </summary>
        /// <value> The current culture. </value>
        CultureInfo CurrentCulture { get; }

        /// <summary>
        /// Gets the localized resources.
        /// </summary>
        /// <value> The localized resources. </value>
        LocalizedResources LocalizedResources { get; }

        /// <summary>
        /// Gets the view factory.
        /// </summary>
        /// <value> The view factory. </value>
        ViewsFactory ViewFactory { get; }

        /// <summary> Gets the user interface management settings. </summary>
        /// <value> The user interface management settings. </value>
        UidSettings UidSettings { get; }

        /// <summary>
        /// Whether the UI is create for local diagnostic purposes, specifically to provide special
        /// capabilities to support the Layout Designer's Emulator.
        /// </summary>
        bool Specialist { get; }

        /// <summary>
        /// Whether the UID shall validate input as required to display descriptions for values other
        /// than enumeration items, such as owned values.  Specialist Tools shall set this to TRUE.
        /// </summary>
        bool ValidateUidInput { get; }

        /// <summary> Gets the layout settings. </summary>
        /// <value> The layout settings. </value>
        UidLayoutSettings LayoutSettings { get; }

        /// <summary> Gets the device instance UI manager. </summary>
        /// <value> The device instance UI manager. </value>
        DeviceInstanceUiManager DeviceInstanceUiManager { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the UI is enabled.
        /// </summary>
        /// <value> True if this object is UI enabled, false if not. </value>
        bool IsUiEnabled { get; set; }

        /// <summary>
        /// Gets the trace level.
        /// </summary>
        /// <value> The trace level. </value>
        TraceEventTypes TraceLevel { get; }

        /// <summary>
        /// Display a window.  This can be used for the following purpose:
        ///   1) Display a modal window that requests for specific action from specialist.
        ///   2) Display a pending action that are sent by the device.
        ///   3) Display a menu layout item in a non-modal window.
        /// </summary>
        /// <param name="menuReference">         The menu reference.</param>
        /// <param name="parentMenuLayoutViewModel"> The parent layout view model.</param>
        void DisplayWindow(
            MenuReferenceT menuReference,
            MenuLayoutViewModelBase parentMenuLayoutViewModel);
        
        /// <summary>
        /// Open a details window.
        /// </summary>
        /// <param name="callerDeviceContext">The device context of the caller.</param>
        /// <param name="parentViewModel">    The view model for the parent layout item.</param>
        /// <param name="menuReference">         The menu reference.</param>
        /// <param name="isModal">            Whether it is to be opened as a modal dialog.</param>
        void OpenDetailsWindow(
            DeviceContext callerDeviceContext,
            MenuLayoutViewModelBase parentViewModel,
            MenuReferenceT menuReference,
            bool isModal);

        /// <summary>
        /// Open a window containing single layout item.
        /// </summary>
        /// <param name="singleLayoutItemViewModel">The single layout item view model.</param>
        /// <param name="deviceContext">    The device context.</param>
        /// <param name="parentViewModel">  The parent layout view model.</param>
        void OpenSingleLayoutItemWindow(
            SingleLayoutItemViewModel singleLayoutItemViewModel,
            DeviceContext deviceContext,
            MenuLayoutViewModelBase parentViewModel);


        /// <summary>
        /// Displays the message box.
        /// </summary>
        /// <param name="kind">The kind of message return for wording lookup.</param>
        /// <param name="args">The arguments.</param>
        void ShowMessageBox(MessageBoxKind kind, params object[] args);

        /// <summary>Called to raise an unhandled exception event.</summary>
        /// <param name="sender">                    Source of the event.</param>
        /// <param name="unhandledExceptionEventArgs">    The unhandled Exception event information.</param>
        void RaiseUnhandledExceptionEvent(
            object sender,
            UnhandledExceptionEventArgs unhandledExceptionEventArgs);


        /// <summary>
        /// Gets or adds a MenuActionController.
        /// </summary>
        /// <param name="menuLayoutViewModel">    The view model for the master layout item.</param>
        /// <param name="deviceContext">The device context.</param>
        /// <returns> The MenuActionController. </returns>
        MenuActionController GetMenuActionController(
            MenuLayoutViewModelBase menuLayoutViewModel, DeviceContext deviceContext);

        /// <summary>
        /// Removes the menu action controller.
        /// </summary>
        /// <param name="nodepath">       The nodepath.</param>
        /// <param name="deviceContext">The device context.</param>
        /// <returns>True if the controller belongs to the menu is removed, False otherwise.</returns>
        bool RemoveMenuActionController(string nodepath, DeviceContext deviceContext);
    }
}
