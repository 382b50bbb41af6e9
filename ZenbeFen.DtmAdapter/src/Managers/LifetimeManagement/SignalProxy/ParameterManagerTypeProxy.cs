/*
 * Adapts positional object-array calls to ParameterManager. The first element is cast to a path
 * string, SetParameters also takes its contents from the second, and each call is forwarded to the
 * manager. The notification methods that produce no value return null.
 */
namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement.SignalProxy
{
    internal sealed class ParameterManagerTypeProxy
    {
        private readonly ParameterManager _ParameterManager;

        public ParameterManagerTypeProxy(ParameterManager parameterManager)
        {
            _ParameterManager = parameterManager;
        }

        public object GetParameters(object[] parameters)
        {
            // A (string) cast accepts null, so a null path reaches the manager unchanged, while a
            // non-string element throws InvalidCastException.
            var path = (string)parameters[0];
            return _ParameterManager.GetParameters(path);
        }

        internal object SetParameters(object[] parameters)
        {
            var path = (string)parameters[0];
            var contents = (string)parameters[1];
            return _ParameterManager.SetParameters(path, contents);
        }

        internal object OnChildParameterChanged(object[] parameters)
        {
            // The parameters array is not read, since this notification carries no path.
            _ParameterManager.OnChildParameterChanged();
            return null;
        }

        internal object OnLockDataSet(object[] parameters)
        {
            var path = (string)parameters[0];
            _ParameterManager.OnLockDataSet(path);
            return null;
        }

        internal object OnParameterChanged(object[] parameters)
        {
            var path = (string)parameters[0];
            _ParameterManager.OnParameterChanged(path);
            return null; ;
        }

        internal object OnUnlockDataSet(object[] parameters)
        {
            var path = (string)parameters[0];
            // Unlike the lock and change notifications, this one returns the manager's result.
            return _ParameterManager.OnUnlockDataSet(path);
        }
    }
}
