using Fdi.Frame.DefaultApplication;
using Fdi.Frame.ImportExport;
using Fdi.Frame.Ui;
using System;

namespace Fdi.Frame
{
    /// <summary>
    /// A client interface to an object hosted by the Frame.
    /// </summary>
    public interface IFrame
    {
        /// <summary>
        /// Gets the host's UI services: message boxes, progress display, and opening or closing
        /// device screens.
        /// </summary>
        IFrameUi FrameUi { get; }

        /// <summary>
        /// Gets a ITrace object that allows trace events to be logged.
        /// </summary>
        /// <value>A ITrace object that allows trace events to be logged.</value>
        ITrace Trace { get; }

        /// <summary>
        /// Gets a IAuditTrail object.
        /// </summary>
        /// <value>A IAuditTrail object.</value>
        IAuditTrail AuditTrail { get; }

        /// <summary>
        /// Gets a IUserSettings object.
        /// </summary>
        /// <value>A IUserSettings object.</value>
        IUserSettings UserSettings { get; }

        /// <summary>
        /// Gets the version of the Frame, which a plug-in can check before relying on services
        /// added in later versions, such as those on IFrame2.
        /// </summary>
        Version Version { get; }
    }

    /// <summary>
    /// A client interface to an object hosted by the Frame.
    /// </summary>
    public interface IFrame2 : IFrame
    {
        /// <summary>
        /// Service to ask the host to import a database file
        /// </summary>
        /// <remarks>
        /// This service has been added in version 1.2.
        /// </remarks>
        IFileImport FileImport { get; }

        /// <summary>
        /// Service to ask the host to export a database file
        /// </summary>
        /// <remarks>
        /// This service has been added in version 1.2.
        /// </remarks>
        IFileExport FileExport { get; }

        /// <summary>
        /// Open default application
        /// </summary>
        /// <remarks>
        /// This service has been added in version 1.2.
        /// </remarks>
        IOpenDefaultApplication OpenDefaultApplication { get; }

        /// <summary>
        /// Returns the properties the host reports about itself as a list of HostProperty entries;
        /// unlike the other members this is a method, so each call can build a fresh list.
        /// </summary>
        FdiList<HostProperty> GetHostingProperties();
    }
}
