using Fdi.Frame;
using Fdi.Frame.AuditTrail;
using Fdi.Frame.ImportExport;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fdi.Ui.Web.Backend
{
 /// <summary>
 /// An interface defining services to access, configure and use UIP user interfaces.
 /// </summary>
 public interface IUipTasks
 {
  /// <summary>
  /// Browses the specified tree node of the given device branch in order to discover
  /// all FDI device tree nodes below the given node.
  /// </summary>
  /// <param name="nodeToBrowse">Specifier of a node to browse.</param>
  /// <param name="token">A token to cancel the operation.</param>
  /// <returns>A list of discovered FDI device tree nodes below the node to browse.</returns>
  Task<FdiList<DeviceAccess.BrowseResult>> BrowseAsync(DeviceAccess.NodeSpecifier nodeToBrowse, CancellationToken token);
  /// <summary>
  /// Reads the specified metadata or value attributes of FDI device tree nodes.
  /// </summary>
  /// <param name="attributesToRead">List of attributes to read.</param>
  /// <param name="returnInnerErrorInfo">The return inner error information indicator.</param>
  /// <param name="maxAge">The age a FDI device value may have in order to return a cache value.</param>
  /// <param name="token">A token to cancel the operation.</param>
  /// <returns>A list of FDI attribute read results.</returns>
  Task<FdiList<DeviceAccess.ReadResult>> ReadAsync(FdiList<DeviceAccess.ReadSpecifier> attributesToRead, 
   bool returnInnerErrorInfo, uint maxAge, CancellationToken token);
  /// <summary>
  /// Writes an FDI variable or local variable with a FDI device specific new value.
  /// </summary>
  /// <param name="variablesToWrite">List of FDI variables to write.</param>
  /// <param name="returnInnerErrorInfo">The return inner error information indicator.</param>
  /// <param name="token">A token to cancel the operation.</param>
  /// <returns>A list of write operation results.</returns>
  Task<FdiList<DeviceAccess.WriteResult>> WriteAsync(FdiList<DeviceAccess.WriteSpecifier> variablesToWrite, bool returnInnerErrorInfo, CancellationToken token);
  /// <summary>
  /// Initializes the network and device access for the UIP host.
  /// </summary>
  Task InitializeAsync();
  /// <summary>
  /// Logs the audit trail message.
  /// </summary>
  /// <param name="auditTrailNotifications">The audit trail notifications.</param>
  /// <param name="description">The description.</param>
  /// <param name="isOnlineNotification">The is online notification indicator.</param>
  void LogAuditTrailMessage(FdiList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification);
  /// <summary>
  /// Opens the user interface.
  /// </summary>
  /// <param name="uipId">The UIP identifier.</param>
  /// <param name="openModal">The open modal/non-modal indicator.</param>
  /// <returns>UIP host invoke identifier.</returns>
  Task<InvokeId> OpenUserInterface(string uipId, bool openModal);
  /// <summary>
  /// Closes the UIP user interface.
  /// </summary>
  /// <param name="fdiInvokeId">UIP host invoke identifier.</param>
  Task CloseUserInterface(InvokeId fdiInvokeId);
  /// <summary>
  /// Initializes the import of a file.
  /// </summary>
  /// <param name="suggestedFileName">Name of the suggested file.</param>
  /// <param name="filter">The filter.</param>
  /// <param name="suggestedFilterIndex">Index of the suggested filter.</param>
  /// <returns>UIP host import file handle.</returns>
  Task<InitImportResponse> InitImportAsync(string suggestedFileName, string filter, int suggestedFilterIndex);
  /// <summary>
  /// Returns a byte array of the next read import file portion.
  /// </summary>
  /// <param name="fileHandle">The file handle.</param>
  /// <param name="maxLength">Maximum size of read byte array.</param>
  /// <returns>A byte array of the next read import file portion.</returns>
  Task<byte[]> ReadImportAsync(uint fileHandle, int maxLength);
  /// <summary>
  /// Finishes the import of a file.
  /// </summary>
  /// <param name="fileHandle">The file handle.</param>
  Task FinishImportAsync(uint fileHandle);
  /// <summary>
  /// Initializes the export file.
  /// </summary>
  /// <param name="suggestedFileName">Name of the suggested file.</param>
  /// <param name="filter">The filter specification.</param>
  /// <param name="suggestedFilterIndex">Index of the suggested filter.</param>
  /// <returns>
  /// UIP host export file handle.
  /// </returns>
  Task<InitExportResponse> InitExportAsync(string suggestedFileName, string filter, int suggestedFilterIndex);
  /// <summary>
  /// Writes the specified UIP host export file handle with an array of bytes.
  /// </summary>
  /// <param name="fileHandle">The file handle.</param>
  /// <param name="data">The data to write.</param>
  Task WriteExportAsync(uint fileHandle, byte[] data);
  /// <summary>
  /// Finishes the export of a file.
  /// </summary>
  /// <param name="fileHandle">The file handle.</param>
  /// <param name="doSave">The do save.</param>
  Task FinishExportAsync(uint fileHandle, bool doSave);
  /// <summary>
  /// Initializes the open default application.
  /// </summary>
  /// <param name="suggestedFileName">Name of the suggested file.</param>
  /// <returns>
  /// UIP host open file handle.
  /// </returns>
  Task<uint> InitOpenDefaultApplicationAsync(string suggestedFileName);
  /// <summary>
  /// Writes the specified UIP host open file handle with an array of bytes.
  /// </summary>
  /// <param name="fileHandle">The file handle.</param>
  /// <param name="data">The data to write.</param>
  Task WriteOpenDefaultApplicationAsync(uint fileHandle, byte[] data);
  /// <summary>
  /// Finishes the open default application.
  /// </summary>
  /// <param name="fileHandle">The file handle.</param>
  /// <param name="doOpen">The do open.</param>
  Task FinishOpenDefaultApplicationAsync(uint fileHandle, bool doOpen);
  /// <summary>
  /// Gets the UIP host application supported UIP host properties.
  /// </summary>
  /// <returns>
  /// List of UIP host application supported UIP host properties.
  /// </returns>
  Task<FdiList<Fdi.Frame.HostProperty>> GetHostingPropertiesAsync();
  /// <summary>
  /// Writes a tracing output with user information.
  /// </summary>
  /// <param name="eventType">Type of the trace event.</param>
  /// <param name="classification">The classification.</param>
  /// <param name="message">The message.</param>
  /// <param name="data">The data providing the context information.</param>
  void TraceData(Frame.TraceEventTypes eventType, string classification, string message, string[] data);
  /// <summary>
  /// Writes a tracing output.
  /// </summary>
  /// <param name="eventType">Type of the trace event.</param>
  /// <param name="classification">The classification.</param>
  /// <param name="message">The message.</param>
  void TraceEvent(Frame.TraceEventTypes eventType, string classification, string message);
  /// <summary>
  /// Loads the user settings.
  /// </summary>
  /// <returns>List of user setting defined by UIPs.</returns>
  Task<FdiList<UserSetting>> LoadUserSettingsAsync();
  /// <summary>
  /// Saves the user setting.
  /// </summary>
  /// <param name="settings">List of user setting defined by UIPs.</param>
  void SaveUserSettings(FdiList<UserSetting> settings);
  /// <summary>
  /// Initializes a lock request and acquires the lock.
  /// </summary>
  /// <param name="node">The node.</param>
  /// <param name="context">The context.</param>
  Task InitLockAsync(DeviceAccess.NodeSpecifier node, string context);
  /// <summary>
  /// Exits the lock.
  /// </summary>
  /// <param name="node">The node.</param>
  Task ExitLockAsync(DeviceAccess.NodeSpecifier node);
  /// <summary>
  /// Creates the subscription.
  /// </summary>
  /// <param name="requestedUpdateRate">The requested update rate.</param>
  /// <returns>The FDI device subscription identifier.</returns>
  Task<DeviceAccess.SubscriptionId> CreateSubscriptionAsync(uint requestedUpdateRate);
  /// <summary>
  /// Subscribes the specified monitored data changes of FDI device attribute values.
  /// </summary>
  /// <param name="subscriptionId">UIP host FDI device subscription identifier.</param>
  /// <param name="monitoredItemsToAdd">FDI device monitored item specifiers to add.</param>
  /// <param name="returnInnerErrorInfo">The return inner error information indicator.</param>
  /// <returns>A list of FDI device monitored items subscription results.</returns>
  Task<FdiList<DeviceAccess.SubscribeResult>> SubscribeAsync(DeviceAccess.SubscriptionId subscriptionId, FdiList<DeviceAccess.MonitoredItemSpecifier> monitoredItemsToAdd, bool returnInnerErrorInfo);
  /// <summary>
  /// Unsubscribes the specified monitored data changes of FDI device attribute values.
  /// </summary>
  /// <param name="subscriptionId">The subscription identifier.</param>
  /// <param name="monitoredItemIds">The monitored item identifiers.</param>
  /// <returns>A list of FDI device monitored items unsubscription results.</returns>
  Task<FdiList<DeviceAccess.UnsubscribeResult>> UnsubscribeAsync(DeviceAccess.SubscriptionId subscriptionId, FdiList<DeviceAccess.MonitoredItemId> monitoredItemIds);
  /// <summary>
  /// Deletes the specified subscription identifier.
  /// </summary>
  /// <param name="subscriptionId">FDI device data subscription identifier.</param>
  Task DeleteSubscriptionAsync(DeviceAccess.SubscriptionId subscriptionId);
  /// <summary>
  /// Initializes the direct access to one communication DTM (assembly).
  /// </summary>
  /// <param name="context">The context.</param>
  Task InitDirectAccessAsync(String context);
  /// <summary>
  /// Sends the specified telegram to the device over direct access connection.
  /// </summary>
  /// <param name="sendData">The send data.</param>
  /// <returns>The read telegram.</returns>
  Task<String> TransferAsync(String sendData);
  /// <summary>
  /// Exits the direct access.
  /// </summary>
  /// <param name="invalidateCache">The invalidate cache indicator.</param>
  Task ExitDirectAccessAsync(bool invalidateCache);
 }
}
