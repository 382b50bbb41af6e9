/*
 * Holds a callback's target weakly and its method separately, so the subscriber can be collected.
 * CreateAction rebuilds a delegate while the target lives and returns null otherwise.
 */
using System;
using System.Reflection;

namespace ZenbeFen.DtmManager.Environment.Mediators
{
    internal class WeakAction<T> : WeakReference
    {
        private readonly MethodInfo _Method;

        internal WeakAction(Action<T> action):base(action.Target)
        {
            _Method = action.Method;
        }

        internal Action<T> CreateAction()
        {
            if (IsAlive == false)
                return null;

            try
            {
                // Binding is by method name on the target; any failure to bind yields null.
                Delegate handler = Delegate.CreateDelegate(typeof(Action<T>), this.Target, _Method.Name);
                return handler as Action<T>;
            }
            catch
            {
                return null;
            }
        }

        public bool Compare(Action<T> action)
        {
            return action != null && _Method.Equals(action.Method) && ReferenceEquals(Target, action.Target);
        }
    }
}
