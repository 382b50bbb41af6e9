using System;

namespace ZenbeFen.DtmManager.Environment.Mediators
{
    /// <summary>
    /// One subscriber of a message: compares itself with a callback and hands out the callback, or null once dead.
    /// </summary>
    internal abstract class BaseSubscribtion<T>
    {
        public abstract bool IsEqual(Action<T> action);

        public abstract Action<T> GetAction();
    }
}
