using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Provides locking of device nodes.
    /// </summary>
    public interface IAccessControl
    {
        /// <summary>
        /// Begins locking the specified node.
        /// </summary>
        /// <param name="node">The node to lock.</param>
        /// <param name="context">The context of the lock.</param>
        /// <param name="callback">Reference to a callback method to be called when the operation is completed.</param>
        /// <param name="asyncState">User defined object to be passed to the callback. May be null.</param>
        /// <returns>The IAsyncResult object of the operation.</returns>
        IAsyncResult BeginInitLock(NodeSpecifier node, string context, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the locking of a node.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult object returned by corresponding Begin method.</param>
        void EndInitLock(IAsyncResult asyncResult);

        /// <summary>
        /// Begins releasing the lock of the specified node.
        /// </summary>
        /// <param name="node">The node to unlock.</param>
        /// <param name="callback">Reference to a callback method to be called when the operation is completed.</param>
        /// <param name="asyncState">User defined object to be passed to the callback. May be null.</param>
        /// <returns>The IAsyncResult object of the operation.</returns>
        IAsyncResult BeginExitLock(NodeSpecifier node, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the releasing of a lock.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult object returned by corresponding Begin method.</param>
        void EndExitLock(IAsyncResult asyncResult);
    }
}
