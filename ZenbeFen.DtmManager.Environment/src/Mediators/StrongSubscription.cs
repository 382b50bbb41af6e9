/*
 * Holds a callback by a normal reference, which keeps its target alive. Matching uses delegate
 * equality, and GetAction returns the stored delegate.
 */
using System;

namespace ZenbeFen.DtmManager.Environment.Mediators
{
    internal class StrongSubscription<T> : BaseSubscribtion<T>
    {
        private readonly Action<T> _Action;

        public StrongSubscription(Action<T> action)
        {
            _Action = action;
        }

        public override bool IsEqual(Action<T> action)
        {
            return _Action == action;
        }

        public override Action<T> GetAction()
        {
            return _Action;
        }
    }
}
