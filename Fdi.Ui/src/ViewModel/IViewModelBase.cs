using Fdi.Ui.View;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Threading;

namespace Fdi.Ui.ViewModel
{
    /// <summary> The view model base interface. </summary>
    public interface IViewModelBase : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the view-model object's grasp that's on the UI thread. This object allows the view
        /// model object to invoke operations on the UI thread that are safe to do so.
        /// </summary>
        Dispatcher OwnerThread { get; }

        /// <summary>
        /// Gets the name of the item represented by this view-model.
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Gets the help information for this view-model.
        /// </summary>
        string Help { get; }

        /// <summary>
        /// Gets the current culture.
        /// </summary>
        CultureInfo CurrentCulture { get; }
        /// <summary>
        /// Gets information describing the current country.
        /// </summary>
        /// <value> Information describing the current country. </value>
        RegionInfo CurrentCountry { get; }

        /// <summary>
        /// Gets the localized resources.
        /// </summary>
        LocalizedResources LocalizedResources { get; }

        /// <summary> Gets the layout settings. </summary>
        /// <value> The layout settings. </value>
        UidLayoutSettings LayoutSettings { get; }

        /// <summary>
        /// Occurs when layout is updated.
        /// </summary>
        event EventHandler LayoutUpdated;

        /// <summary>
        /// Updates the layout and raises layout updated event.
        /// </summary>
        /// <param name="updatedLayout">The updated layout.</param>
        void UpdateLayoutAndRaiseLayoutUpdatedEvent(object updatedLayout);

        /// <summary>
        /// Fires a trace event.
        /// </summary>
        /// <param name="eventType">Event type.</param>
        /// <param name="formatString">The format string.</param>
        /// <param name="args">The message arguments.</param>
        void Trace(Frame.TraceEventTypes eventType, string formatString, params object[] args);
        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="objectToDispose">The object to dispose.</param>
        void DisposeObject(object objectToDispose);
        /// <summary> Occur when view-model is disposed. </summary>
        event EventHandler Disposed;
        /// <summary>
        /// Gets or sets any object that the caller wishes to associate with this view model.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// Gets a value indicating whether this object is access restricted.
        /// </summary>
        /// <value> True if this object is access restricted, false if not. </value>
        bool IsAccessRestricted { get; }
    }
}
