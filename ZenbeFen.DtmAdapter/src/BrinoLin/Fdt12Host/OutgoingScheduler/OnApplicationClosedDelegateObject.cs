/*
 * Binds a target object's OnApplicationClosed method through the DynamicDelegateObject base, which
 * receives the target, the method name and the delegate type that describes its signature.
 */
using System;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Processing;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.OutgoingScheduler
{
    /// <summary>
    /// Dynamic delegate <see cref="DynamicDelegateObject">DynamicDelegateObject</see> 
    /// for method OnApplicationClosed.
    /// </summary>
    internal class OnApplicationClosedDelegateObject : DynamicDelegateObject
    {
        #region Instance constructor
        public OnApplicationClosedDelegateObject(Object targetObject)
            : base(targetObject, OnApplicationClosedMethodName, typeof(OnApplicationClosedDelegate))
        {

        }        
        public void OnApplicationClosed(string invokeId, object control)
        {
            // Packs the arguments in the delegate's parameter order, invokeId then control, and
            // leaves the call to the base Execute.
            Execute(new object[] { invokeId, control });
        }
        /// <summary>
        /// Delegate prototype. Must match method prototype at the target object.
        /// </summary>
        private delegate void OnApplicationClosedDelegate(string invokeId, object control);

        #endregion Instance constructor

        #region Private Fields
        /// <summary>
        /// Passed to the base constructor with the delegate type, so it must stay equal to the name
        /// of the target's method.
        /// </summary>
        private const string OnApplicationClosedMethodName = "OnApplicationClosed";
        #endregion Private Fields
    }
}
