/*
 * Orders DocumentViewModel instances for sorted lists: first by source (Project, Device, Library,
 * then anything else), then ordinally by Name, Extension and Version. The untyped Compare casts
 * both arguments with as and defers to the typed overload, so an argument of any other type counts
 * as null.
 */
using System.Collections;
using ZenbeFen.DtmManager.Interfaces.DataObjects;

namespace ZenbeFen.DtmManager.View.ViewModels
{
    internal class DocumentsComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            DocumentViewModel a = x as DocumentViewModel;
            DocumentViewModel b = y as DocumentViewModel;

            return Compare(a, b);
        }

        public int Compare(DocumentViewModel x, DocumentViewModel y)
        {
            // Make sure we have no invalid nulls & such:
            if (x == y) return 0;
            // Nulls sort before any document. Two nulls, or the same reference twice, count as
            // equal.
            if (y == null) return 1;
            if (x == null) return -1;

            // First Sort by Type... but List the Infos at the top:
            int sortHintX = GetTypeSortHint(x);
            int sortHintY = GetTypeSortHint(y);
            // Example: a Project document (hint 0) against a Library one (hint 2) gives
            // 0.CompareTo(2) = -1, so the Project document comes first.
            int result = sortHintX.CompareTo(sortHintY);
            if (result != 0) return result;

            // Then sort by name....:
            result = string.Compare(x.Name, y.Name, System.StringComparison.Ordinal);
            if (result != 0) return result;

            // Then sort by Extension, i.e. Types:
            result = string.Compare(x.Extension, y.Extension, System.StringComparison.Ordinal);
            if (result != 0) return result;

            // Finally sort by Version:
            result = string.Compare(x.Version, y.Version, System.StringComparison.Ordinal);
            return result;
        }

        public int GetTypeSortHint(DocumentViewModel x)
        {
            switch (x.DocumentSource)
            {
                case DocumentSource.Project:
                    return 0;
                case DocumentSource.Device:
                    return 1;
                case DocumentSource.Library:
                    return 2;

                default:
                    return 3;
            }
        }
    }
}
