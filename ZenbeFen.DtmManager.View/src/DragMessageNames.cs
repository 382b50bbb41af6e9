/*
 * Keys for drag events: leaving a drag, and dragging packages or licenses.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class DragMessageNames
    {
        public const String LeaveDrag = "LeaveDrag";
        public const String PackagesDragged = "PackagesDragged";
        public const String LicensesDragged = "LicensesDragged";
    }
}
