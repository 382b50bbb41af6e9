/*
 * Each read of New yields a fresh lowercase GUID string.
 */
using System;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    public static class InvokeIdFactory
    {
        public static string New => Guid.NewGuid().ToString().ToLowerInvariant();
    }
}
