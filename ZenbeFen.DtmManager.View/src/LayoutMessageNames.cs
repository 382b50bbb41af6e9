/*
 * Key for a mouse-up event on the layout; the value matches the field name.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class LayoutMessageNames
    {
        public const String LayoutMouseUp = "LayoutMouseUp";
    }
}
