using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using System;
using System.ServiceModel;

namespace Fdi.Ui.DefaultUipManager
{
    /// <summary>
    /// A decorator for <see cref="IUipServiceCallbackContract"/> over interprocess connection.
    /// Handles <see cref="FaultException"/> exceptions by converting the exception to meaningfull set of
    /// <see cref="UiEngineException"/> exception.
    /// </summary>
    internal class FaultHandledUipServiceCallbackProxy : IUipServiceCallbackContract
    {
        /// <summary>
        /// Every call is routed through InvokeFunc or InvokeAction, so callers only ever see
        /// UiEngineException and never WCF faults or communication errors.
        /// </summary>
        private readonly IUipServiceCallbackContract _uipServiceCallbackProxy;

        /// <summary>
        /// Create a new instance of <see cref="FaultHandledUipServiceCallbackProxy"/> around <see cref="IUipServiceCallbackContract"/>.
        /// </summary>
        /// <param name="uipServiceCallbackProxy">The underlying <see cref="IUipServiceCallbackContract"/> object that is being decorated.</param>
        public FaultHandledUipServiceCallbackProxy(IUipServiceCallbackContract uipServiceCallbackProxy)
        {
            _uipServiceCallbackProxy = uipServiceCallbackProxy;
        }

        /// <see cref="IUipServiceCallbackContract.BeginCreateUipHostWindow"/>
        public IAsyncResult BeginCreateUipHostWindow(string uipHtmlOrAssemblyPath, string title, bool isModal, string currentCountryName, string currentCultureName, string fdiRuntimeIdentifier, AsyncCallback asyncCallback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.BeginCreateUipHostWindow(uipHtmlOrAssemblyPath, title, isModal, currentCountryName, currentCultureName, fdiRuntimeIdentifier, asyncCallback, asyncState));
        }

        /// <see cref="IUipServiceCallbackContract.EndCreateUipHostWindow"/>
        public IntPtr EndCreateUipHostWindow(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.EndCreateUipHostWindow(asyncResult));
        }

        /// <see cref="IUipServiceCallbackContract.BeginShowUip"/>
        public IAsyncResult BeginShowUip(string systemLabel, Context context, TraceEventTypes initialTraceLevel, AsyncCallback asyncCallback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.BeginShowUip(systemLabel, context, initialTraceLevel, asyncCallback, asyncState));
        }

        /// <see cref="IUipServiceCallbackContract.EndShowUip"/>
        public void EndShowUip(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceCallbackProxy.EndShowUip(asyncResult));
        }

        /// <see cref="IUipServiceCallbackContract.BeginActivate"/>
        public IAsyncResult BeginActivate(AsyncCallback asyncCallback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.BeginActivate(asyncCallback, asyncState));
        }

        /// <see cref="IUipServiceCallbackContract.EndActivate"/>
        public void EndActivate(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceCallbackProxy.EndActivate(asyncResult));
        }

        /// <see cref="IUipServiceCallbackContract.BeginSetTraceLevel"/>
        public IAsyncResult BeginSetTraceLevel(TraceEventTypes traceLevel, AsyncCallback asyncCallback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.BeginSetTraceLevel(traceLevel, asyncCallback, asyncState));
        }

        /// <see cref="IUipServiceCallbackContract.EndSetTraceLevel"/>
        public void EndSetTraceLevel(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceCallbackProxy.EndSetTraceLevel(asyncResult));
        }

        /// <see cref="IUipServiceCallbackContract.BeginRequestClose"/>
        public IAsyncResult BeginRequestClose(AsyncCallback asyncCallback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.BeginRequestClose(asyncCallback, asyncState));
        }

        /// <see cref="IUipServiceCallbackContract.EndRequestClose"/>
        public bool EndRequestClose(IAsyncResult asyncResult)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.EndRequestClose(asyncResult));
        }

        /// <see cref="IUipServiceCallbackContract.BeginShutdown"/>
        public IAsyncResult BeginShutdown(AsyncCallback asyncCallback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.BeginShutdown(asyncCallback, asyncState));
        }

        /// <see cref="IUipServiceCallbackContract.EndShutdown"/>
        public void EndShutdown(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceCallbackProxy.EndShutdown(asyncResult));
        }

        /// <see cref="IUipServiceCallbackContract.BeginDataChangeNotification"/>
        public IAsyncResult BeginDataChangeNotification(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> changeNotificationData, AsyncCallback asyncCallback, object asyncState)
        {
            return InvokeFunc(() => _uipServiceCallbackProxy.BeginDataChangeNotification(subscriptionId, changeNotificationData, asyncCallback, asyncState));
        }

        /// <see cref="IUipServiceCallbackContract.EndDataChangeNotification"/>
        public void EndDataChangeNotification(IAsyncResult asyncResult)
        {
            InvokeAction(() => _uipServiceCallbackProxy.EndDataChangeNotification(asyncResult));
        }

        /// <see cref="IUipServiceCallbackContract.SetWindowOwner"/>
        public void SetWindowOwner(IntPtr childWindowHandle, IntPtr ownerWindowHandle)
        {
            InvokeAction(() => _uipServiceCallbackProxy.SetWindowOwner(childWindowHandle, ownerWindowHandle));
        }

        /// <summary>
        /// Invoke a <see cref="Func{TResult}"/> on underlying method that returns some value.
        /// And handle exception.
        /// </summary>
        /// <typeparam name="T">Type of return value</typeparam>
        /// <param name="method">method to invoke on proxy.</param>
        /// <returns>value returned by <see cref="Func{TResult}"/></returns>
        private static T InvokeFunc<T>(Func<T> method)
        {
            try
            {
                // A typed fault carries a known error code and is mapped back; any other
                // exception, including timeouts or a closed channel, becomes
                // UnknownUipServiceError.
                return method();
            }
            catch (FaultException<UipServiceErrorCode> e)
            {
                throw e.Detail.ToUiEngineException();
            }
            catch (Exception)
            {
                // The original exception is not kept as an inner exception, so its details do not
                // reach the caller.
                throw UipServiceErrorCode.UnknownUipServiceError.ToUiEngineException();
            }
        }

        /// <summary>
        /// Invoke a <see cref="Action"/> on underlying proxy, and handle
        /// exception.
        /// </summary>
        /// <param name="method">method to invoke on proxy.</param>
        private static void InvokeAction(Action method)
        {
            // Reuses the function path with a dummy return value, so that actions and functions
            // share one exception mapping.
            InvokeFunc(() =>
            {
                method();
                return true; // just add something..
            });
        }
    }
}
