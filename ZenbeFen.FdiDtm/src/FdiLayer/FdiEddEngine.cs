/*
 * Loads the native EDD engine libraries that are found in the DTM root folder. For each file-name
 * pattern the top-level directory is searched. A library is loaded only when exactly one file
 * matches, and the handle that LoadLibrary returns is not kept.
 */
namespace ZenbeFen.FdiDtm.FdiLayer
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using ZenbeFen.FdiDtm.Common;
    using System.Text;

    internal static class FdiEddEngine
    {

        /// <summary>
        /// Load Edd Engine as native dll (unmanaged).
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllName);

        public static void Initialize(string dtmRootPath)
        {
            string[] searchPattern = new[]
            {
                "FDIEDDEngine*.dll",
                "EDD_Engine_Mi*.dll",
                "HARTEDDEngine*.dll"
            };
            foreach (var pattern in searchPattern)
            {
                // GetFiles without a SearchOption looks only in the top directory, not in
                // subfolders.
                var files = Directory.GetFiles(dtmRootPath, pattern);
                // With zero or two or more matches, nothing is loaded for that pattern and the
                // loop moves on to the next one.
                if (files.Length == 1)
                {
                    LoadLibrary(files[0]);
                }
                else
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(string.Format("Expected exactly 1 file matching pattern {0}. Was {1}.", pattern, files.Length));
                    foreach (var file in files)
                    {
                        sb.AppendLine(file);
                    }
                }
            }
        }
    }
}
