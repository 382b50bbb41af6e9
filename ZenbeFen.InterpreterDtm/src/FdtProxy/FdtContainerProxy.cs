using System;
using Jigfdt.Fdt100;

namespace ZenbeFen.InterpreterDtm.FdtProxy
{
    /// <summary>
    /// Defines the messages concerning communication with the container.
    /// This class was created as proxy because some FDT container like
    /// to call IDTming interface *after* we called the OnPreparedToRelease
    /// for submodules. Of course this is a very wrong behavior, since we
    /// already cleaned up and released the objects. With release this proxy
    /// from the hole DTM we are able to set only the proxy pointer to null
    /// and remove the event handler <see cref="ZenbeFen.InterpreterDtm.FdtProxy.FdtContainerProxy._OnPreparedToReleased"/>
    /// </summary>
    internal class FdtContainerProxy :
        IFdtContainer,
        IDtmEvents,
        IFdtActiveX,
        IFdtDialog,
        IFdtTopology,
        IDtmAuditTrailEvents
    {
        #region Private Fields

        /// <summary>
        /// Handler that notify the DTM about the it
        /// is able to release all sub resource because
        /// the container has prepared this DTM (proxy) to be released
        /// </summary>
        private Action _OnPreparedToReleased;

        #endregion

        #region Public Properties

        /// <summary>
        /// Proxy target for container methods
        /// </summary>
        public IFdtContainer FdtContainer { get; set; }

        /// <summary>
        /// DTM Audit trail events proxy target
        /// </summary>
        private IDtmAuditTrailEvents DtmAuditTrailEvents => (FdtContainer as IDtmAuditTrailEvents);

        /// <summary>
        /// DTM events proxy target
        /// </summary>
        private IDtmEvents DtmEvents => (FdtContainer as IDtmEvents);

        /// <summary>
        /// FDT ActiveX proxy target
        /// </summary>
        private IFdtActiveX FdtActiveX => (FdtContainer as IFdtActiveX);

        /// <summary>
        /// Fdt dialog proxy target
        /// </summary>
        private IFdtDialog FdtDialog => (FdtContainer as IFdtDialog);

        /// <summary>
        /// FDT topoly proxy target
        /// </summary>
        private IFdtTopology FdtTopology => (FdtContainer as IFdtTopology);


        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of FdtContainerProxy
        /// </summary>
        /// <param name="onPreparedToReleased">Handler that notify the DTM about the it is able to release all sub resource
        /// because the container has prepared this DTM (proxy) to be released</param>
        public FdtContainerProxy(Action onPreparedToReleased) 
        {
            // Invoked exactly once, from PrepareToRelease, and cleared afterwards. A second
            // OnPreparedToRelease would therefore find it null.
            _OnPreparedToReleased = onPreparedToReleased;
            // Every interface resolves through this single field, so setting it to null detaches
            // all six interfaces at once. From then on, bool methods return false, string and IDtm
            // methods return null, and void events are dropped.
            FdtContainer = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Prepare this proxy itself to be released and notify the DTM
        /// will the correct parameter about the it is able to release all sub resource
        /// because the container has prepared this DTM (proxy) to be released
        /// </summary>
        /// <param name="systemTag">Unique identifier of the DTM to release</param>
        private void PrepareToRelease(string systemTag)
        {
            // First get and save the DtmEvents, because we will release the be right below right below
            IDtmEvents dtmEvents = DtmEvents;
            // Very important, release the proxy instead the event, since we could receive
            // some event from iDTM nested inside this iDTM and we can get corrupted memory 
            // access. Also we can not remove the event, because we could received unanyone
            // we do not want to skip.
            FdtContainer = null;
            // Notify DTM to make itself "release partial release" because
            // the container has prepared this proxy to be released.
            _OnPreparedToReleased.Invoke();
            // Cleared after invoking so the proxy no longer holds the DTM's release handler.
            // OnPreparedToRelease is therefore only valid once per proxy.
            _OnPreparedToReleased = null;

            // The saved reference is used because DtmEvents already returns null here. The host is
            // notified only after the DTM's partial release has run. Events arriving during that
            // release are dropped rather than sent to a half-released host link.
            dtmEvents?.OnPreparedToRelease(systemTag);
        }

        #endregion

        #region IDtmAuditTrailEvents implementation

        /// <summary>
        /// Notification about the start of a group of messages for the audit trail
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        /// <returns>True when audit trail request are accepted</returns>
        bool IDtmAuditTrailEvents.OnStartTransaction(string systemTag) {
            // With no target, or a container that does not implement the interface, this returns
            // false, and the audit-trail transaction is reported as not accepted.
            return DtmAuditTrailEvents?.OnStartTransaction(systemTag) ?? false;
        }
        /// <summary>
        /// DTM generates an audit trail event and asks PRM to register it
        /// </summary>
        /// <param name="systemTag">Unique identifier of the DTM calling this event.</param>
        /// <param name="logEntry">
        /// Reference to a string log-entry which is consis of a time stamp and the logmessage string.
        /// E.g. "2002-04-12T21:28:42.315     New object creation method changed"
        /// or "2002-05-13T13:13:21.537     weak acid added version 3.1.1.12".
        /// Time stamps in ISO 8601 formats could be
        /// 2002-12 = December 2002//2002-05-11 = May 11, 2002//2002-05-11T13:13:21.537-06:00 = May 11, 2002, at 13 hours
        /// (13), 13 minutes (13), 21 seconds (21), 537 milliseconds (.537), six hours before UTC / Greenwich Time.
        /// </param>
        void IDtmAuditTrailEvents.OnAuditTrailEvent(string systemTag, string logEntry) {
            // Dropped silently when there is no target, so audit entries written after release are
            // lost.
            DtmAuditTrailEvents?.OnAuditTrailEvent(systemTag, logEntry);
        }

        /// <summary>
        /// Notification about the end of a group of messages for the audit trail
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        /// <returns>True when audit trail request are accepted</returns>
        bool IDtmAuditTrailEvents.OnEndTransaction(string systemTag) {
            // Returns false on the same terms as OnStartTransaction, even if the start had been
            // accepted before release.
            return DtmAuditTrailEvents?.OnEndTransaction(systemTag) ?? false;
        }

        #endregion

        #region IDtmEvents implementation

        /// <summary>
        /// DTM inform HOST about changed parameter
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        /// <param name="parameter">Reference to XMLstring which describes any changed parameter.
        /// (Form of parameter see View XML Schema tab in the right window for specification of relevant data.)</param>
        void IDtmEvents.OnParameterChanged(string systemTag, string parameter) {
            // The cast runs on every call, so a container that does not implement IDtmEvents is
            // treated the same as a released one and the event is dropped.
            DtmEvents?.OnParameterChanged(systemTag, parameter);
        }

        /// <summary>
        /// DTM informs HOST about Error
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        /// <param name="errorMessage">Reference to string describing the error.</param>
        void IDtmEvents.OnErrorMessage(string systemTag, string errorMessage) {
            DtmEvents?.OnErrorMessage(systemTag, errorMessage);
        }

        /// <summary>
        /// DTM informs HOST about the actual working progress
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        /// <param name="title">Current activity of DTM (reference to string).</param>
        /// <param name="percent">Indicating progress 0 to 100 (%).</param>
        /// <param name="show">Show progress control if TRUE, hide if FALSE.</param>
        void IDtmEvents.OnProgress(string systemTag, string title, short percent, bool show) {
            // The percent value is passed through without range checking. Keeping it within 0 to
            // 100 is the caller's responsibility.
            DtmEvents?.OnProgress(systemTag, title, percent, show);
        }

        /// <summary>
        /// DTM informs HOST about the completing download or upload
        /// </summary>
        /// <param name="invokeId">Reference to invokeId of ParameterDownload or ParameterUpload who generate this event.</param>
        /// <param name="success">Result code of upload: TRUE = success, FALSE = failure.</param>
        void IDtmEvents.OnUploadFinished(string invokeId, bool success) {
            // A finished notification that arrives after release is lost, so the host never learns
            // the result for that invokeId.
            DtmEvents?.OnUploadFinished(invokeId, success);
        }

        /// <summary>
        /// DTM inform HOST about the completing download or upload
        /// </summary>
        /// <param name="invokeId">Reference to invokeId of ParameterDownload or ParameterUpload who generate this event.</param>
        /// <param name="success">Result code of download: TRUE = success, FALSE = failure.</param>
        void IDtmEvents.OnDownloadFinished(string invokeId, bool success) {
            DtmEvents?.OnDownloadFinished(invokeId, success);
        }

        /// <summary>
        /// DTM informs HOST about closed application (Reply of RequestClosedApplication).
        /// This event is now deprecated. The invokedfunctionfinished event is used now for this purpose
        /// </summary>
        /// <param name="invokeId">Unique Call identifier for named sequence of calls. Returned
        /// to DTM in OnClosedApplication call from HOST.</param>
        void IDtmEvents.OnApplicationClosed(string invokeId) {
            DtmEvents?.OnApplicationClosed(invokeId);
        }

        /// <summary>
        /// DTM inform HOST about function call
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        void IDtmEvents.OnFunctionChanged(string systemTag) {
            DtmEvents?.OnFunctionChanged(systemTag);
        }
        
        /// <summary>
        /// DTM inform HOST about channel function call
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        /// <param name="channelPath">Reference to the channel path of the changed channel.</param>
        void IDtmEvents.OnChannelFunctionChanged(string systemTag, string channelPath) {
            DtmEvents?.OnChannelFunctionChanged(systemTag, channelPath);
        }

        /// <summary>
        /// DTM informs HOST to print the output of the DTM
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        /// <param name="functionCall">
        /// Reference to string, the PrintFunction requested by HOST.
        /// Delivers a dtm defined XML root element always containing an Invokeid attribute.
        /// For details see specification in the Reference part of respective dtm.
        /// </param>
        void IDtmEvents.OnPrint(string systemTag, string functionCall) {
            DtmEvents?.OnPrint(systemTag, functionCall);
        }

        /// <summary>
        /// DTM informs HOST that Navigation item has clicked
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        void IDtmEvents.OnNavigation(string systemTag) {
            DtmEvents?.OnNavigation(systemTag);
        }

        /// <summary>
        /// DTM informs HOST when online state of device changed
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        /// <param name="onlineState">
        /// value true. Dtm is connected to its device and communication is built up
        /// value false. Dtm is not connected to its device, communication line is closed
        /// </param>
        void IDtmEvents.OnOnlineStateChanged(string systemTag, bool onlineState) {
            // Online state changes after release are dropped, so the host keeps the last state it
            // received.
            DtmEvents?.OnOnlineStateChanged(systemTag, onlineState);
        }

        /// <summary>
        /// DTM informs HOST about all createchild DTM's are already released
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        void IDtmEvents.OnPreparedToRelease(string systemTag) {
            // PrepareToRelease releases this object will be right below
            PrepareToRelease(systemTag);
        }

        /// <summary>
        /// DTM informs HOST about that it is prepared to release the communication channel
        /// and that all willextended communication use is finished.
        /// </summary>
        /// <param name="systemTag"> Unique identifier of the DTM calling this event.</param>
        void IDtmEvents.OnPreparedToReleaseCommunication(string systemTag)
        {
            // Unlike OnPreparedToRelease, this only forwards and leaves the proxy attached, so the
            // container link survives the release of communication.
            DtmEvents?.OnPreparedToReleaseCommunication(systemTag);
        }

        /// <summary>
        /// Inform hosting application that an DTM-Interface method has successfully or unsuccessfully finished
        /// </summary>
        /// <param name="invokeId">Unique Call identifier for named sequence of calls.</param>
        /// <param name="success">true method successfully finished / false if method did not finished successfully</param>
        void IDtmEvents.OnInvokedFunctionFinished(string invokeId, bool success) {
            // Dropped after release, so a host waiting on this invokeId gets no completion.
            DtmEvents?.OnInvokedFunctionFinished(invokeId, success);
        }

        /// <summary>
        /// This event returns the reply of the device, a string containing device specific fieldbus information. 
        /// Additionally a COBID(Channel Object Interface) path is delivered, describing the channel the device is connected to.
        /// </summary>
        /// <param name="invokeId">Unique Call identifier for named sequence of calls.
        /// Returned to DTM in OnClosedApplication call from HOST.</param>
        /// <param name="response">Reference for a dtm defined string with containes the reply of the slave to an upload request.</param>
        void IDtmEvents.OnScanResponse(string invokeId, string response) {
            DtmEvents?.OnScanResponse(invokeId, response);
        }

        #endregion

        #region IActiveXFdt implementation

        /// <summary>
        /// Request container to open an ActiveX control
        /// </summary>
        /// <param name="systemTag">Reference for any unique string, OUT current system tag of requesting DTM.</param>
        /// <param name="functionCall">
        /// Reference for XML string defining called change function context of called DTM. Contains a dtm defined XML root element always containing an invokeid attribute.
        /// </param>
        /// <returns>Result of request: true = success, false = failure, request is rejected by host</returns>
        bool IFdtActiveX.OpenActiveXControlRequest(string systemTag, string functionCall)
        {
            // A false result here cannot tell a released proxy apart from a request the host
            // really rejected.
            return FdtActiveX?.OpenActiveXControlRequest(systemTag, functionCall) ?? false;
        }

        /// <summary>
        /// Request container to close an ActiveX control
        /// </summary>
        /// <param name="invokeId">Reference for unique string as invokeID returned by OpenActiveXControlRequest</param>
        /// <returns>Result of request: true = success, false = failure, request is rejected by host</returns>
        bool IFdtActiveX.CloseActiveXControlRequest(string invokeId)
        {
            // Returns false after release even when a control is still open.
            return FdtActiveX?.CloseActiveXControlRequest(invokeId) ?? false;
        }

        #endregion

        #region IFdtContainer implementation

        /// <summary>
        /// HOST informs DTM to save data in view to database.
        /// </summary>
        /// <param name="systemTag">Unique system tag of the actual or callback addressed dtm Instance.</param>
        /// <returns>Result of transformation: true = success, false = failure</returns>
        bool IFdtContainer.SaveRequest(string systemTag) {
            // Returns false after release, which callers see as a failed save.
            return FdtContainer?.SaveRequest(systemTag) ?? false;
        }

        /// <summary>
        /// Lock the DataSet on container level
        /// </summary>
        /// <param name="systemTag">Unique system tag of the actual or callback addressed dtm Instance.</param>
        /// <returns>Result of transformation: true = success, false = failure</returns>
        bool IFdtContainer.LockDataSet(string systemTag) {
            // False means the data set is treated as not locked, either because the host refused
            // or because there is no container.
            return FdtContainer?.LockDataSet(systemTag) ?? false;
        }

        /// <summary>
        /// Unlock the DataSet on container level
        /// </summary>
        /// <param name="systemTag">Unique system tag of the actual or callback addressed dtm Instance.</param>
        /// <returns>Result of transformation: true = success, false = failure</returns>
        bool IFdtContainer.UnlockDataSet(string systemTag) {
            // Returns false after release, which callers see as a failed unlock even though
            // nothing was forwarded.
            return FdtContainer?.UnlockDataSet(systemTag) ?? false;
        }

        /// <summary>
        /// Request for XmlSchema path
        /// </summary>
        /// <returns>Relative path to the xml schema</returns>
        string IFdtContainer.GetXmlSchemaPath() {
            // Returns null after release, so callers must handle a missing schema path.
            return FdtContainer?.GetXmlSchemaPath();
        }

        #endregion

        #region IFdtDialog implementation

        /// <summary>
        /// DTM calls HOST to open dialog with user
        /// </summary>
        /// <param name="systemTag">Unique identifier of the DTM calling this event.</param>
        /// <param name="userMessage">
        /// Reference to a string containing a specific XML-message from DTM to open a suitable dialog.
        /// Delivers a dtm defined XML root element always containing an Invokeid attribute.
        /// For details see specification in the Reference part of respective dtm.
        /// </param>
        /// <returns>
        /// Reference to a string containing XML message from host. The HOST knows the required
        /// type of dialog based on the session references stored in systemtag (identifying a container and
        /// hosting application) ánd invokeid (identifying the invoking process, may be part of one process).
        /// Printing of dialogs is done using View as default. Result is OK for all ok, Cancel if user
        /// decided not to do it, contents of dtm data if appropriate.
        /// Delivers a dtm defined XML root element always containing an Invokeid attribute.
        /// For details see specification in the Reference part of respective dtm.
        /// </returns>
        string IFdtDialog.UserDialog(string systemTag, string userMessage) {
            // Returns null instead of an XML reply after release, so callers parsing the answer
            // must handle null.
            return FdtDialog?.UserDialog(systemTag, userMessage);
        }

        #endregion

        #region IFdtTopology implementation

        /// <summary>
        /// Request for container parent nodes
        /// </summary>
        /// <param name="systemTag">Unique system tag of the actual or callback addressed dtm instance</param>
        /// <returns>The method returns as string a XML structure containing all parent nodes information.</returns>
        string IFdtTopology.GetParentNodes(string systemTag) {
            // Returns null after release, never an empty XML structure.
            return FdtTopology?.GetParentNodes(systemTag);
        }

        /// <summary>
        /// Request for container child nodes
        /// </summary>
        /// <param name="systemTag">Unique system tag of the actual or callback addressed dtm instance.</param>
        /// <param name="channelPath">Path of channel in topology to identify sub channel</param>
        /// <returns>The method returns as string a XML structure containing all child nodes information.</returns>
        string IFdtTopology.GetChildNodes(string systemTag, string channelPath) {
            return FdtTopology?.GetChildNodes(systemTag, channelPath);
        }

        /// <summary>
        /// Create a new DTM in container
        /// </summary>
        /// <param name="deviceType">Type of DTM to create</param>
        /// <param name="channelPath">Path of channel in topology where the new DTM has to be created</param>
        /// <returns>The method returns a XML structure containing all created nodes information.</returns>
        string IFdtTopology.CreateChild(string deviceType, string channelPath) {
            // Returns null after release, and no child is created.
            return FdtTopology?.CreateChild(deviceType, channelPath);
        }

        /// <summary>
        /// Delete a DTM in container
        /// </summary>
        /// <param name="systemTag">Unique system tag of the actual or callback addressed dtm instance.</param>
        /// <param name="channelPath">Path of channel in topology where the DTM has to be deleted</param>
        /// <returns>Result of request, child has been deleted: true; child could not be deleted or succesfully deleted (already not existing): false</returns>
        bool IFdtTopology.DeleteChild(string systemTag, string channelPath) {
            // False is already ambiguous from the host, since it can mean not deleted or already
            // gone, and after release it also means nothing was forwarded.
            return FdtTopology?.DeleteChild(systemTag, channelPath) ?? false;
        }

        /// <summary>
        /// Request for DTM object related to an system tag
        /// </summary>
        /// <param name="systemTag">Unique system tag of the actual or callback addressed dtm instance.</param>
        /// <returns>The method returns an object of the DTM related to an system tag.</returns>
        IDtm IFdtTopology.GetDtmForSystemTag(string systemTag)
        {
            // Returns a null IDtm after release, so callers must check it before use.
            return FdtTopology?.GetDtmForSystemTag(systemTag);
        }

        /// <summary>
        /// Request for all DTM available in container
        /// </summary>
        /// <returns>The method returns a XML structure containing all DTM information.</returns>
        string IFdtTopology.GetDtmInfoList()
        {
            return FdtTopology?.GetDtmInfoList();
        }

        /// <summary>
        /// Move a channel to an other channel path
        /// </summary>
        /// <param name="systemTag">Unique system tag of the dtm instance to move</param>
        /// <param name="destinationchannelPath">Path of channel to move</param>
        /// <returns>Result of move operation : true = success, false = failure</returns>
        bool IFdtTopology.MoveChild(string systemTag, string destinationchannelPath)
        {
            return FdtTopology?.MoveChild(systemTag, destinationchannelPath) ?? false;
        }

        /// <summary>
        /// Release the DTM with the given system tag.
        /// Be sure only to release DTMs from a channel in the topology.
        /// </summary>
        /// <param name="systemTag">system tag of DTM to release</param>
        /// <returns>Result of release operation: true = success, false = failure</returns>
        bool IFdtTopology.ReleaseDtmForSystemTag(string systemTag)
        {
            // Returns false after release, and the DTM is not released by the host.
            return FdtTopology?.ReleaseDtmForSystemTag(systemTag) ?? false;
        }

        #endregion
    }
}
