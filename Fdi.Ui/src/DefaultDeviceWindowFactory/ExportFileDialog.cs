/*
 * Runs the Win32 save-file dialog for exporting, adding an extension fix-up and an overwrite check
 * to the shared file-dialog base. After the native dialog returns, the chosen name gets the
 * selected filter's extension when it lacks one. If that file already exists, the user is asked
 * through the factory's asynchronous message box before the choice is accepted. The answer is
 * awaited inside a nested dispatcher frame, so the UI thread keeps processing messages while the
 * host shows the box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DefaultDeviceWindowFactory;
using Fdi.Frame;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    internal class ExportFileDialog : FileDialog
    {
        public ExportFileDialog(string suggestedFileName, string filter, int suggestedFilterIndex, IRemoteUipWindow remoteUipWindow, DeviceWindowFactory deviceWindowFactory, Dispatcher dispatcher)
            : base(suggestedFileName, filter, suggestedFilterIndex, remoteUipWindow, deviceWindowFactory, dispatcher)
        {
            this.Title = deviceWindowFactory.GetFormattedString("RES_EXPORTFILEDIALOG_TITLE");
            this.OpenFileNameFlags = 8986660;
        }

        protected override bool ShowDialog(Win32.OpenFileName openFileName)
        {
            if (Win32.GetSaveFileName(openFileName))
            {
                // The Win32 filter index is 1-based, while GetExtenssions counts filters from 0.
                int index = openFileName.FilterIndex - 1;
                string fileName = PrepareFileName(openFileName.FileName, index);
                // The existence check uses the prepared name, so a name that only gains its
                // extension here is still checked. Declining the overwrite returns false, just as
                // a cancelled dialog does.
                if (!File.Exists(fileName) || ShowOverwritePrompt(fileName) == MessageBoxResult.Yes)
                {
                    return true;
                }
            }

            return false;
        }

        protected override string PrepareFileName(string fileName, int selectedFilterIndex)
        {
            if (string.IsNullOrEmpty(this.Filter) || string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }
            string[] extenssions = GetExtenssions(selectedFilterIndex);
            // No usable extension leaves the name untouched. A catch-all pattern such as *.*
            // yields just "*" and is treated the same way.
            if (extenssions.Length == 0 || extenssions.Length == 1 && extenssions[0] == "*")
            {
                return fileName;
            }
            string[] fileSegments = fileName.Split('.');
            if (fileSegments.Length > 1)
            {
                string extension = fileSegments.Last();
                if (extenssions.Contains(extension.ToLowerInvariant()))
                {
                    return fileName;
                }
            }
            // Otherwise the filter's first extension is appended. With *.txt selected, "report"
            // becomes "report.txt" and "a.b" becomes "a.b.txt", while "report.TXT" is kept because
            // its last segment, lower-cased, matches.
            return fileName + "." + extenssions[0];
        }

        protected override string Title { get; }

        protected override int OpenFileNameFlags { get; }

        private string[] GetExtenssions(int filterIndex)
        {
            string[] parts = this.Filter.Split(new char[]
            {
                '|'
            }, StringSplitOptions.RemoveEmptyEntries);
            // Filter holds description|pattern pairs, so filter i's pattern sits at 2i+1. For
            // "Text|*.txt;*.log|All|*.*", index 0 reads "*.txt;*.log" and returns txt and log.
            int num = filterIndex * 2 + 1;
            if (num >= parts.Length)
            {
                throw new InvalidOperationException("Invalid filter index");
            }
            string[] exts = parts[num].Split(new char[]
            {
                ';'
            });
            System.Collections.Generic.List<string> extList = new System.Collections.Generic.List<string>();
            foreach (string ext in exts)
            {
                int start = ext.LastIndexOf('.');
                if (start >= 0)
                {
                    extList.Add(ext.Substring(start + 1, ext.Length - (start + 1)).ToLowerInvariant());
                }
            }
            return extList.ToArray();
        }

        private MessageBoxResult ShowOverwritePrompt(string fileName)
        {
            DispatcherFrame dispatcherFrame = new DispatcherFrame();
            // No is the answer whenever the host fails to return a result, so a failed prompt
            // keeps the existing file.
            MessageBoxResult result = MessageBoxResult.No;
            try
            {
                this.DeviceWindowFactory.BeginShowMessageBox(MessageBoxKind.FileOverwirtePrompt, MessageBoxImage.Exclamation, MessageBoxButton.YesNo, null, new object[]
                {
                    fileName
                }, delegate (IAsyncResult asyncResult)
                {
                    try
                    {
                        result = this.DeviceWindowFactory.EndShowMessageBox(asyncResult);
                    }
                    catch (Exception ex)
                    {
                        this.DeviceWindowFactory.Trace(TraceEventTypes.Error, "Host failed to show message box: " + ex.Message);
                    }
                    dispatcherFrame.Continue = false;
                }, null);
            }
            catch (Exception ex)
            {
                this.DeviceWindowFactory.Trace(TraceEventTypes.Error, "Host failed to show message box: " + ex.Message);
                return MessageBoxResult.No;
            }
            // Pumps dispatcher messages until the callback sets Continue to false. The host's
            // message box can therefore run on this thread while the method waits for result.
            Dispatcher.PushFrame(dispatcherFrame);
            return result;
        }
    }
}
