/*
 * Supports starting UIPs and handing files to a registered application. BeginGetUipStartupInfo
 * asks the device model, through a signalled message, for information about a UIP function and
 * checks the local UIP options and the returned information. On success it yields a UipStartupInfo
 * with a window title, user settings and a local data path; each failed check shows a message box
 * and fails the operation. The IOpenDefaultApplication members create a temp file, write data to
 * it in chunks, then open it or discard it, tracking open streams in a map keyed by a numeric
 * handle. Calls for one handle must run Init, then any number of Write calls, then Finish.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;

using ZenbeFen.FdiDtm.DataLayer;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdi.Ui;
using Fdi;
using Fdi.DeviceAccess;
using Fdi.Frame.DefaultApplication;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdi.Frame;
using Fdi.Frame.Ui;
using ZenbeFen.FdiDtm.Core.Extensions;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.UserInterface.Controls;
using ZenbeFen.FdiDtm.UserInterface.Views;
using ZenbeFen.FdiDtm.UserInterface.Shell;


namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    using ZenbeFen.Infrastructure.LightInject;
    using Microsoft.Win32;

    internal class UipManagerClientSite : GuiServiceComponent, IDefaultUipManagerClientSite, IOpenDefaultApplication
    {
        private readonly IDeviceAccess _DeviceAccess;
        private readonly IFdiFrame _FdiFrame;
        public UipManagerClientSite([Inject]IGuiEnvironment environment, [Inject]IDeviceAccess deviceAccess, [Inject]IFdiFrame fdiFrame)
            : base(environment)
        {
            _DeviceAccess = deviceAccess;
            _FdiFrame = fdiFrame;
        }

        /// <summary>
        /// Runs GetUipStartupInfo as a manually completed DTM operation. The outcome is set by
        /// ctx.SetResult or ctx.SetException inside the signal callback, and EndGetUipStartupInfo
        /// collects it.
        /// </summary>
        public IAsyncResult BeginGetUipStartupInfo(Guid functionId, string label, string help, AsyncCallback asyncCallback, object asyncState)
        {
            return StartManual<UipStartupInfo>("BeginGetUipStartupInfo", ExG.Ui.SyncGetUipStartupInfo,
                                               ctx => GetUipStartupInfo(ctx, functionId, label, help), asyncCallback,
                                               asyncState);
        }

        public UipStartupInfo EndGetUipStartupInfo(IAsyncResult asyncResult)
        {
            return DtmOperation<UipStartupInfo>.End(asyncResult);
        }

        private void GetUipStartupInfo(ManualDtmOperation<UipStartupInfo> ctx, Guid functionId, string label, string help)
        {
            // The request carries whether online device access is available, read at the moment of
            // the call.
            BeginSignal<FdiUipInfo>("UipManagerClientSite.BeginGetUipStartupInfo", ExG.Ui.Event, new FdiDeviceModelGetUipInfoRequestMessage(functionId, label, help, _DeviceAccess.OnlineAccessAvailable), ar =>
            {
                try
                {
                    var uipInfo = EndSignal<FdiUipInfo>(ar);

                    var clientProperties = new FdiList<HostProperty>();

                    string localClientDataPath;
                    // Options from the test environment take priority when present; otherwise the
                    // DTM's configured options are used.
                    var dtmOptions = GuiTestEnvironment.GetDtmOptions() ?? Env.DtmOptions;
                    // A missing UIP_TEMP_DATA_PATH entry stops the start; an entry whose value is
                    // null passes this check.
                    if (!dtmOptions.TryGetValue("UIP_TEMP_DATA_PATH", out localClientDataPath))
                    {
                        // Only the last line of these warnings goes through the localizer; the
                        // first lines are fixed English text.
                        string warningMessage = "The requested UIP can not be started because the execution was not configured.\r\n" +
                                                "Missing UIP path.\r\n" +
                                                this.Alize.Loc("Please run the iDTM Manager and configure the \"UIP's settings\" in the Options menu.");

                        FrameUi.ShowMessageBox(warningMessage);
                        // Each rejection fails the operation with a plain
                        // InvalidOperationException, so the reason reaches the user only through
                        // the message box.
                        ctx.SetException(new InvalidOperationException());
                        return;
                    }

                    // The user-name check is skipped whenever the NO_UIP_EXECUTION_CREDENTIALS key
                    // exists, whatever its value; otherwise the name must be present and
                    // non-empty.
                    if (!dtmOptions.ContainsKey("NO_UIP_EXECUTION_CREDENTIALS"))
                    {
                        string executionUserName;
                        if (!dtmOptions.TryGetValue("UIP_EXECUTION_USERNAME", out executionUserName) || string.IsNullOrEmpty(executionUserName))
                        {
                            string warningMessage = "The requested UIP can not be started because the execution was not configured.\r\n" +
                                                "Not set user name.\r\n" +
                                                this.Alize.Loc("Please run the iDTM Manager and configure the \"UIP's settings\" in the Options menu.");

                            FrameUi.ShowMessageBox(warningMessage);
                            ctx.SetException(new InvalidOperationException());
                            return;
                        }
                    }

                    // Configuration is checked before the returned info, so a configuration
                    // problem is reported even when the UIP itself would not be found.
                    if (uipInfo == null)
                    {
                        FrameUi.ShowMessageBox(Alize.Loc("The requested UIP was not found."));
                        ctx.SetException(new InvalidOperationException());
                        return;
                    }

                    if (uipInfo.ErrorMessage != null)
                    {
                        FrameUi.ShowMessageBox(uipInfo.ErrorMessage);
                        ctx.SetException(new InvalidOperationException());
                        return;
                    }

                    // File.Exists also returns false for a null or empty path, so such an
                    // AssemblyPath is rejected here.
                    if (!File.Exists(uipInfo.AssemblyPath))
                    {
                        FrameUi.ShowMessageBox(Alize.Loc("The requested UIP could not be located."));
                        ctx.SetException(new InvalidOperationException());
                        return;
                    }

                    if (uipInfo.IsRestricted)
                    {
                        FrameUi.ShowMessageBox(Alize.Loc("The requested UIP is restricted."));
                        ctx.SetException(new InvalidOperationException());
                        return;
                    }

                    // Only the "FdiHtml1" runtime is refused on a 32-bit OS; other runtimes go on.
                    if (!Environment.Is64BitOperatingSystem)
                    {
                        if (uipInfo.Runtime == "FdiHtml1")
                        {
                            FrameUi.ShowMessageBox(Alize.Loc("The requested UIP cannot be executed on 32 bit operation system."));
                            ctx.SetException(new InvalidOperationException());
                            return;
                        }
                    }

                    // Example: "C:\UipData" becomes "C:\UipData\", while "C:\UipData\" or
                    // "C:\UipData/" stays as it is.
                    if (localClientDataPath != null)
                    {
                        if (!localClientDataPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !localClientDataPath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                            localClientDataPath = string.Format("{0}{1}", localClientDataPath, Path.DirectorySeparatorChar);
                    }

                    // Expansion happens after the separator is added, so "%TEMP%\Uip" becomes the
                    // expanded temp path plus "\Uip\". If the option value was null, the step
                    // above is skipped and this call throws ArgumentNullException, which the catch
                    // below passes to ctx.
                    localClientDataPath = Environment.ExpandEnvironmentVariables(localClientDataPath);

                    // User settings are created per UIP through a factory resolved from the
                    // container, keyed by the UipId.
                    var userSettingsFactory = IoC.GetInstance<Func<Guid, IUserSettings>>();
                    var userSettings = userSettingsFactory(uipInfo.UipId);

                    // The local data path is the only host property passed to the UIP.
                    clientProperties.Add(new HostProperty
                                         {
                                             Key = "LocalClientDataPath",
                                             Value = localClientDataPath
                                         });

                    // Window title example: a system label "DTM" and a UIP label "Setup" give "DTM
                    // - Setup"; with no Label, the UIP's SystemLabel is used instead.
                    ctx.SetResult(new UipStartupInfo(uipInfo.AssemblyPath, Env.DtmSystemLabel + " - " + (uipInfo.Label ?? uipInfo.SystemLabel), uipInfo.RequiresModalUi, uipInfo.SystemLabel, _DeviceAccess, userSettings, clientProperties, uipInfo.Runtime));
                }
                catch (Exception ex)
                {
                    // Any exception in the callback, including one from EndSignal, fails the
                    // operation instead of escaping the callback.
                    ctx.SetException(ex);
                }
            }, null);
        }


        /// <summary>
        /// The site implements the interface itself, so this returns the same object.
        /// </summary>
        public IOpenDefaultApplication OpenDefaultApplication
        {
            get { return this; }
        }

        public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            return _FdiFrame.FrameUi.ShowProgress(message, cancelCallback);
        }

        /// <summary>
        /// AuditTrail, Trace and Version are read from the frame on every access rather than
        /// stored.
        /// </summary>
        public IAuditTrail AuditTrail
        {
            get { return _FdiFrame.AuditTrail; }
        }

        public ITrace Trace
        {
            get { return _FdiFrame.Trace; }
        }

        public Version Version
        {
            get { return _FdiFrame.Version; }
        }

        /// <summary>
        /// Maps the numeric handle returned by Init to its open stream until Finish removes it;
        /// Write and Finish both look streams up here.
        /// </summary>
        private readonly Dictionary<uint, FileStream> _StreamFileHandleMap = new Dictionary<uint, FileStream>();

        /// <summary>
        /// Reads the per-user Explorer OpenWithList key for the file's extension. Its MRUList value
        /// holds one-letter value names, which are read in the order listed; the first one with
        /// data wins. Returns an empty string for a null name, no extension, no key or no usable
        /// entry. A registry error is logged, and whatever was found so far is returned.
        /// </summary>
        private string GetDefaultApplicationForTheFile(string fileName)
        {
            string defaultApp = string.Empty;

            if (string.IsNullOrEmpty(fileName))
                return defaultApp;

            var ext = Path.GetExtension(fileName);

            if (string.IsNullOrEmpty(ext))
                return defaultApp;

            try
            {
                using (var userChoiceKey = Registry.CurrentUser.OpenSubKey(String.Format("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\{0}\\OpenWithList", ext)))
                {
                    if (userChoiceKey == null)
                        return defaultApp;

                    var itemValue = userChoiceKey.GetValue("MRUList");
                    var itemString = itemValue != null ? itemValue.ToString() : null;
                    if (itemString != null)
                    {
                        foreach (var item in itemString.ToCharArray())
                        {
                            // Example: MRUList "ca" reads value "c" first, then value "a" only if
                            // "c" has no data.
                            string itemId = new string(item, 1);
                            var appValue = userChoiceKey.GetValue(itemId);
                            defaultApp = appValue != null ? appValue.ToString() : null;

                            if (defaultApp != null)
                                break;
                            else
                                defaultApp = String.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(this, ex, String.Format("Failed to get Default Application for the file {0}", fileName));
            }

            return defaultApp;
        }

        private bool IsDefaultApplicationAvailable(string fileName)
        {
            return !String.IsNullOrEmpty(GetDefaultApplicationForTheFile(fileName));
        }

        /// <summary>
        /// Compares full, normalized paths without regard to case. The folder is forced to end in a
        /// separator, so "C:\Temp2\x" does not count as inside "C:\Temp".
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string fullFolder = Path.GetFullPath(folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullFolder += Path.DirectorySeparatorChar;

            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Fails with FdiNotSupportedException when no application is registered for the extension,
        /// before any file is touched.
        /// </summary>
        internal void InitOpenDefaultApplication(ManualDtmOperation<uint> context, DtmOperationCancellationToken cancellationToken, string suggestedFileName)
        {
            var defaultApp = IsDefaultApplicationAvailable(suggestedFileName);

            if (!defaultApp)
            {
                context.SetException(new FdiNotSupportedException(String.Format("No Default Application available for the requested file {0}", suggestedFileName)));
                return;
            }

            try
            {   
		        // Example: if "report.txt" already exists in the temp folder, the loop tries
		        // "report (1).txt", then "report (2).txt" and so on, taking the first free name.
		        string filePath = Path.Combine(Path.GetTempPath(), suggestedFileName);
                string ext = Path.GetExtension(suggestedFileName);
                int suffix = 1;
                while (File.Exists(filePath))
                {
                    string fileName = String.Format("{0} ({1}){2}",
                     Path.GetFileNameWithoutExtension(suggestedFileName), suffix++, ext);
                    string newFilePath = Path.Combine(Path.GetTempPath(),fileName);
                    if (!File.Exists(newFilePath))
                    {
                        filePath = newFilePath;
                        break;
                    }
                }

                // A suggested name with ".." segments or a rooted path can resolve outside the
                // temp folder, since Path.Combine returns a rooted second argument unchanged. Such
                // names are refused before any file is created.
                if (!IsInsideFolder(filePath, Path.GetTempPath()))
                {
                    context.SetException(new FdiInvalidArgumentsException(String.Format("Invalid file name {0}", suggestedFileName)));
                    return;
                }

                var fs = new FileStream(filePath, FileMode.Create);
                // The OS handle value, narrowed to 32 bits, becomes the key that callers pass to
                // Write and Finish; the stream stays open until Finish.
                uint fileHandle = (uint)(int)fs.SafeFileHandle.DangerousGetHandle();

                _StreamFileHandleMap.Add(fileHandle, fs);

                context.SetResult(fileHandle);
            }
            catch (IOException ex)
            {
                // Framework exceptions are mapped to FDI ones: I/O errors to FdiIOException,
                // security errors to FdiAccessDeniedException, and anything else to
                // FdiNotSupportedException.
                context.SetException(new FdiIOException(ex.Message, ex));
            }
            catch (System.Security.SecurityException ex)
            {
                context.SetException(new FdiAccessDeniedException(ex.Message, ex));
            }
            catch (Exception ex)
            {
                context.SetException(new FdiNotSupportedException(ex.Message, ex));
            }
        }

        /// <summary>
        /// Appends one chunk to the stream opened by Init. Successive calls land in call order
        /// because the stream position advances with each write.
        /// </summary>
        internal void WriteOpenDefaultApplication(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, uint fileHandle, byte[] data)
        {
            FileStream fs;

            // An unknown handle, including one already passed to Finish, is rejected.
            if (!_StreamFileHandleMap.TryGetValue(fileHandle, out fs))
            {
                context.SetException(new FdiInvalidArgumentsException("Invalid file handle."));
                return;
            }

            if (fs == null)
            {
                context.SetException(new FdiIOException("No filestream avialble. Failed to write the data to the file."));
                return;
            }

            // An empty chunk completes the operation without touching the stream.
            if (data.Length == 0)
            {
                context.SetCompletedWithStateWorkaround();
                return;
            }

            try
            {
                fs.Write(data, 0, data.Length);
                context.SetCompletedWithStateWorkaround();
            }
            catch (IOException ex)
            {
                context.SetException(new FdiIOException(ex.Message, ex));
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // An argument range error from Write is reported as FdiOutOfMemoryException.
                context.SetException(new FdiOutOfMemoryException(ex.Message, ex));
            }
            catch (Exception ex)
            {
                context.SetException(new FdiException(ex.Message, ex));
            }
        }

        /// <summary>
        /// Closes the stream for the handle, then either starts a process for the file or deletes
        /// it, depending on doOpen.
        /// </summary>
        internal void FinishOpenDefaultApplication(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, uint fileHandle, bool doOpen)
        {
            FileStream fs;

            if (!_StreamFileHandleMap.TryGetValue(fileHandle, out fs))
            {
                context.SetException(new FdiInvalidArgumentsException("Invalid file handle."));
                return;
            }

            if (fs == null)
            {
                context.SetException(new FdiIOException("No filestream available. Failed to write the data to the file."));
                return;
            }

            // The handle is removed before the stream is closed, so it cannot be used again even
            // if closing fails below.
            _StreamFileHandleMap.Remove(fileHandle);

            string filePath = fs.Name;

            try
            {
                fs.Flush();
                fs.Close();
                fs.Dispose();
            }
            catch (Exception ex)
            {
                context.SetException(new FdiIOException(ex.Message, ex));
                return;
            }

            if (!doOpen)
            {
                // When not opening, the temp file is deleted; a failed delete is only logged, and
                // the operation still completes.
                if (File.Exists(filePath))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(this, ex, string.Format("Failed to delete the file from {0}", filePath));
                    }
                }

                context.SetCompletedWithStateWorkaround();
                return;
            }

            try
            {
                // Starts a process from the file path; the file stays in the temp folder, and a
                // failure to start is reported as FdiIOException.
                Process.Start(new ProcessStartInfo(filePath));
                context.SetCompletedWithStateWorkaround();
            }
            catch (Exception ex)
            {
                context.SetException(new FdiIOException(ex.Message, ex));
            }
        }

        #region Implementation of IOpenDefaultApplication

        /// <summary>
        /// Init, Write and Finish each run as manual DTM operations in the ExG.Ui.ExecUi group.
        /// Each End method collects the result or status that the matching internal method set on
        /// its context.
        /// </summary>
        IAsyncResult IOpenDefaultApplication.BeginInitOpenDefaultApplication(string suggestedFileName, AsyncCallback callback, object asyncState)
        {
            return StartManual<UInt32>("IOpenDefaultApplication.BeginInitOpenDefaultApplication",
                                       ExG.Ui.ExecUi,
                                       (context, cancellationToken) => { InitOpenDefaultApplication(context, cancellationToken, suggestedFileName); },
                                       callback, asyncState);
        }

        uint IOpenDefaultApplication.EndInitOpenDefaultApplication(IAsyncResult asyncResult)
        {
            return DtmOperation<uint>.End(asyncResult);
        }

        IAsyncResult IOpenDefaultApplication.BeginWriteOpenDefaultApplication(uint fileHandle, byte[] data, AsyncCallback callback,
                                                                              object asyncState)
        {
            return StartManual("IOpenDefaultApplication.BeginWriteOpenDefaultApplication",
                               ExG.Ui.ExecUi,
                               (context, cancellationToken) => { WriteOpenDefaultApplication(context, cancellationToken, fileHandle, data); },
                               callback, asyncState);
        }

        void IOpenDefaultApplication.EndWriteOpenDefaultApplication(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        IAsyncResult IOpenDefaultApplication.BeginFinishOpenDefaultApplication(uint fileHandle, bool doOpen, AsyncCallback callback,
                                                                               object asyncState)
        {
            return StartManual("IOpenDefaultApplication.BeginFinishOpenDefaultApplication",
                               ExG.Ui.ExecUi,
                               (context, cancellationToken) => { FinishOpenDefaultApplication(context, cancellationToken, fileHandle, doOpen); },
                               callback, asyncState);
        }

        void IOpenDefaultApplication.EndFinishOpenDefaultApplication(IAsyncResult asyncResult)
        {
            DtmOperation.End(asyncResult);
        }

        #endregion
    }
}
