/*
 * Base class for Win32 common file dialogs driven through an OpenFileName structure. ShowDialog
 * builds the structure from the suggested name, the filter and the filter index. It lets a
 * subclass run the native dialog and adjust the chosen name, then stores the full path and the
 * zero-based filter index. A hook captures the dialog window handle on WM_INITDIALOG and asks the
 * factory to adjust other windows. After the dialog returns, the factory removes the dialog and
 * readjusts, unless Close shut it from outside.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using static Fdi.Ui.Common.Utilities.Win32;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    internal abstract class FileDialog : IFileDialog
    {
        /// <summary>
        /// Size in characters of the file name buffer handed to the native dialog, also reported to
        /// it as MaxSizeOfFileName.
        /// </summary>
        private const int MaxSizeOfFileName = 256;

        private readonly Dispatcher _dispatcher;
        private readonly IRemoteUipWindow _remoteUipWindow;

        private OpenFileName _openFileName;
        private readonly string _suggestedFileName;
        private readonly string _filter;
        private readonly int _suggestedFilterIndex;
        /// <summary>
        /// This stays zero until HookProc sees WM_INITDIALOG. Close, Handle and the factory
        /// adjustments all use it.
        /// </summary>
        private IntPtr _windowHandle = IntPtr.Zero;
        /// <summary>
        /// Set by Close, so the finally block in ShowDialog skips removing the dialog and
        /// readjusting the windows.
        /// </summary>
        private bool _forceClose;

        protected FileDialog(string suggestedFileName, string filter, int suggestedFilterIndex, IRemoteUipWindow remoteUipWindow, DeviceWindowFactory deviceWindowFactory, Dispatcher dispatcher)
        {
            _suggestedFileName = suggestedFileName;
            _filter = filter;
            // Callers count filters from zero, while the structure counts from one. For example, 0
            // becomes 1 here, and the value is converted back when the dialog returns.
            _suggestedFilterIndex = suggestedFilterIndex + 1;
            _dispatcher = dispatcher;
            _remoteUipWindow = remoteUipWindow;
            DeviceWindowFactory = deviceWindowFactory;
        }

        public string FullyQualifiedFileName { get; private set; }

        public int SelectedFilterIndex { get; private set; }

        public bool? ShowDialog()
        {
            try
            {
                _openFileName = CreateOpenFileName();
                if (ShowDialog(_openFileName))
                {
                    var selectedFilterIndex = _openFileName.FilterIndex - 1;
                    var fileName = PrepareFileName(_openFileName.FileName, selectedFilterIndex);

                    // FileInfo.FullName resolves a relative name against the current directory and
                    // throws for an invalid path. The finally block still runs in that case.
                    FullyQualifiedFileName = new FileInfo(fileName).FullName;
                    SelectedFilterIndex = selectedFilterIndex;
                    return true;
                }
                return false;
            }
            finally
            {
                if (!_forceClose)
                {
                    DeviceWindowFactory.RemoveFileDialog(_remoteUipWindow, this);
                    DeviceWindowFactory.AdjustWindowsAfterDialogWasClosed(_windowHandle);
                }
            }
        }

        internal void Close()
        {
            try
            {
                _forceClose = true;
                // Sends message 16 to the captured dialog window. Any exception is traced instead
                // of propagating to the caller.
                Win32.SendMessage(_windowHandle, 16, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                DeviceWindowFactory.Trace(TraceEventTypes.Error, ex.Message);
            }
        }

        internal nint Handle
        {
            get { return _windowHandle; }
        }

        protected string Filter
        {
            get { return _filter; }
        }

        protected DeviceWindowFactory DeviceWindowFactory { get; }

        /// <summary>
        /// A space as the display text and *.* as the pattern, which conversion turns into one
        /// match-everything entry.
        /// </summary>
        private const string AllFilesFilter = " |*.*";
        protected const char FilterTokenDelimiter = '|';
        protected const char FilterExtensionDelimiter = ';';
        protected const char FileExtensionDelimiter = '.';
        protected const string AllFilesFilterExtension = "*";

        protected abstract bool ShowDialog(OpenFileName openFileName);

        protected abstract string PrepareFileName(string fileName, int selectedFilterIndex);

        protected abstract string Title { get; }
        protected abstract int OpenFileNameFlags { get; }

        /// <summary>
        /// Every '|' is replaced by '\0', and the string ends with two nulls. For example,
        /// "Text|*.txt" becomes "Text\0*.txt\0\0". An empty or null filter takes AllFilesFilter
        /// when the OS major version is at least 5. Otherwise a null filter returns null, and an
        /// empty one yields "\0\0".
        /// </summary>
        private static string PrepareWin32FileDialogFilterString(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                if (IsWinXpOrLater())
                {
                    filter = AllFilesFilter;
                }
                else if (filter == null)
                {
                    return null;
                }
            }

            var length = filter.Length;
            var newFilterString = new char[length + 2];
            filter.CopyTo(0, newFilterString, 0, length);
            for (var i = 0; i < length; ++i)
            {
                if (newFilterString[i] == FilterTokenDelimiter)
                    newFilterString[i] = '\0';
            }
            newFilterString[length + 1] = '\0';

            return new string(newFilterString);
        }

        private OpenFileName CreateOpenFileName()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var fileNameToUse = Path.GetFileName(_suggestedFileName);
            string fileName;
            string initialDir = null;
            // Only the file-name part of the suggested name is kept, placed in the Personal
            // folder. With no name, the dialog starts in that folder with a buffer of 256 null
            // characters. With a name, the path is padded with nulls up to 256 characters so the
            // dialog has room to write its result.
            if (string.IsNullOrEmpty(fileNameToUse))
            {
                initialDir = folder;
                fileName = new string(new char[MaxSizeOfFileName]);
            }
            else
            {
                fileName = Path.Combine(folder, fileNameToUse);
                fileName = fileName.PadRight(MaxSizeOfFileName, '\0');
            }

            // MaxSizeOfFileTitle is the suggested name's length, or zero when there is none.
            return new OpenFileName
            {
                StructSize = Marshal.SizeOf(typeof(OpenFileName)),
                Filter = PrepareWin32FileDialogFilterString(_filter),
                FilterIndex = _suggestedFilterIndex,
                FileName = fileName,
                MaxSizeOfFileName = MaxSizeOfFileName,
                FileTitle = _suggestedFileName,
                MaxSizeOfFileTitle = string.IsNullOrEmpty(_suggestedFileName) ? 0 : _suggestedFileName.Length,
                Title = Title,
                InitialDir = initialDir,
                DefaultExtenssion = null,
                Hook = HookProc,
                Flags = OpenFileNameFlags
            };
        }

        private IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // The parent of the hook's window is stored as the dialog handle, and the factory
            // adjusts its windows before the dialog is displayed.
            if (msg == 272) // WM_INITDIALOG
            {
                _windowHandle = Win32.GetParent(hWnd);
                DeviceWindowFactory.AdjustWindowsBeforeDialogIsOpened(_windowHandle);
            }
            return IntPtr.Zero;
        }


        private static bool IsWinXpOrLater()
        {
            // True when the OS major version number is 5 or higher.
            return Environment.OSVersion.Version.Major >= 5;
        }
    }
}
