using System.Diagnostics;
using System.IO;

namespace ZenbeFen.DtmManager.Environment
{
    public static class NotepadHelper
    {
        /// <summary>
        /// Shows a text in the system text editor: writes it to a temporary file named after the title and opens it.
        /// </summary>
        public static void ShowMessage(string message, string title)
        {
            var fileName = Path.Combine(Path.GetTempPath(), title + ".txt");
            File.WriteAllText(fileName, message);
            Process.Start(new ProcessStartInfo("notepad.exe", "\"" + fileName + "\"") { UseShellExecute = true });
        }
    }
}
