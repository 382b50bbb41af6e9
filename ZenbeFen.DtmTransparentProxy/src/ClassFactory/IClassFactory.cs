namespace ZenbeFen.DtmTransparentProxy.ClassFactory
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Class factory for the proxy component.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000001-0000-0000-C000-000000000046")]
    [ComImport]
    public interface IClassFactory
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateInstance(IntPtr pUnkn, ref Guid riid, ref IntPtr ppv);

        /// <summary>
        /// Locks a COM Server (an executable).
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int LockServer([MarshalAs(UnmanagedType.Bool)] bool b);
    }
}
