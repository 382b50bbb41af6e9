/*
 * Forwards function-related signals to a FunctionManager, reading string arguments from fixed
 * positions in the parameter array and returning the manager's result without wrapping it.
 */
namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement.SignalProxy
{
    internal sealed class FunctionManagerTypeProxy
    {
        #region Private data
        private readonly FunctionManager _FunctionManager;
        #endregion Private data

        #region Public methods
        public FunctionManagerTypeProxy(FunctionManager functionManager)
        {
            _FunctionManager = functionManager;
        }

        internal object GetFunctions(object[] parameters)
        {
            // The device tag in slot 0 is the only argument; GetActiveXGuid and GetActiveXProgId
            // below read it the same way.
            var deviceTag = (string)parameters[0];
            return _FunctionManager.GetFunctions(deviceTag);
        }

        public object InvokeFunctionRequest(object[] parameters)
        {
            // Slot 0 holds the invoke id and slot 1 the function definition; a non-string element
            // throws InvalidCastException.
            var invokeId = (string)parameters[0];
            var functionDefinition = (string)parameters[1];

            return _FunctionManager.InvokeFunctionRequest(invokeId, functionDefinition);
        }

        internal object GetActiveXGuid(object[] parameters)
        {
            var deviceTag = (string)parameters[0];
            return _FunctionManager.GetActiveXGuid(deviceTag);
        }

        internal object GetActiveXProgId(object[] parameters)
        {
            var deviceTag = (string)parameters[0];
            return _FunctionManager.GetActiveXProgId(deviceTag);
        }
        #endregion Public methods
    }
}
