using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ZenbeFen.DtmManager.View.Helpers
{
    /// <summary>
    /// Checks of files dragged onto the device type list (FDI packages, *.fdix) or the licence list (licence files,
    /// *.idtml).
    /// </summary>
    internal static class DragHelper
    {
        private const string PackageExtension = ".fdix";
        private const string LicenseExtension = ".idtml";

        /// <summary>
        /// The dragged file names, or an empty list when the drag holds no files.
        /// </summary>
        public static List<string> GetFilesFromDraggedObjects(IDataObject data)
        {
            if (data == null || !data.GetDataPresent(DataFormats.FileDrop))
                return new List<string>();
            return ((string[])data.GetData(DataFormats.FileDrop) ?? new string[0]).ToList();
        }

        /// <summary>
        /// True when the drag holds a file of the list's kind, so that list takes the drag (else the other list).
        /// </summary>
        public static bool AreFilesCorrectForCurrentTab(List<string> files, DraggedEntityType entityType)
        {
            return files != null && files.Any(f => HasExtension(f, entityType));
        }

        /// <summary>
        /// True when there are files and all of them are of the dragged kind; only then the drop is allowed.
        /// </summary>
        public static bool AreFilesCorrectForDragging(List<string> files, DraggedEntityType entityType)
        {
            return files != null && files.Count > 0 && files.All(f => HasExtension(f, entityType));
        }

        private static bool HasExtension(string file, DraggedEntityType entityType)
        {
            var extension = entityType == DraggedEntityType.License ? LicenseExtension : PackageExtension;
            return file != null && file.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
