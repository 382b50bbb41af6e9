/*
 * Bit flags describing a call. Each base flag sits in its own hex digit, so flags can be combined
 * without overlap.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types
{
    using System;
    using System.ComponentModel;

    [Flags]
    internal enum CallModes
    {
        Asynchronous = 0x1,
        Notification = 0x10,
        Request = 0x100, 
        Callback = 0x1000,

        /// <summary>
        /// Combined values, for example AsynchronousRequest = 0x1 | 0x100 = 0x101.
        /// </summary>
        AsynchronousNotification = Asynchronous | Notification,
        AsynchronousRequest = Asynchronous | Request,
        AsynchronousCallback = Asynchronous | Callback,

        ReturnValueRequired = 0x10000,
        Synchronous = 0x100000,

        NestedSynchronous = 0x1000000,

        /// <summary>
        /// EditorBrowsable(Never) hides this member from editor completion lists, but it can still
        /// be used.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        NestedAsynchronous = 0x10000000,

    }
}
