/*
 * Subscription that holds its callback only through a weak action, so the subscriber may be
 * collected.
 */
using System;

namespace ZenbeFen.DtmManager.Environment.Mediators
{
    internal class WeakSubscription<T> : BaseSubscribtion<T>
    {
        readonly WeakAction<T> _Action;

        public WeakSubscription(Action<T> action)
        {
            // Null callbacks are rejected at once.
            if (action == null) throw new ArgumentNullException();
            _Action = new WeakAction<T>(action);
        }

        public override bool IsEqual(Action<T> action)
        {
            return _Action.Compare(action);
        }

        public override Action<T> GetAction()
        {
            // A null result here makes GetLinks drop this subscription.
            if (_Action.IsAlive)
                return _Action.CreateAction();

            return null;
        }
    }
}
