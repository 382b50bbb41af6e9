/*
 * Runs the Win32 open-file dialog for importing on top of the shared file-dialog base, with a
 * localized title and its own flag set.
 */
using System.Windows.Threading;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.DefaultDeviceWindowFactory;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    internal class ImportFileDialog : FileDialog
    {
        public ImportFileDialog(string suggestedFileName, string filter, int suggestedFilterIndex, IRemoteUipWindow remoteUipWindow, DeviceWindowFactory deviceWindowFactory, Dispatcher dispatcher)
            : base(suggestedFileName, filter, suggestedFilterIndex, remoteUipWindow, deviceWindowFactory, dispatcher)
        {
            this.Title = deviceWindowFactory.GetFormattedString("RES_IMPORTFILEDIALOG_TITLE");
            this.OpenFileNameFlags = 8919076;
        }

        protected override bool ShowDialog(Win32.OpenFileName openFileName)
        {
            return Win32.GetOpenFileName(openFileName);
        }

        protected override string PrepareFileName(string fileName, int selectedFilterIndex)
        {
            // The chosen name is returned as given: unlike export, no extension is appended for
            // the selected filter.
            return fileName;
        }

        protected override string Title { get; }

        protected override int OpenFileNameFlags { get; }
    }
}
