/*
 * Declares a subscriber taking a handler plus holding mode, and the handler contract; T is
 * contravariant, so a base-type handler fits derived notifications.
 */
namespace ZenbeFen.DtmManager.Infrastructure
{
    public interface ISubscriber
    {
        void Subscribe<T>(ISubscription<T> arg, SubsriptionType type);
    }


    public enum SubsriptionType
    {
        Strong,
        Weak,

        /// <summary>
        /// Held like Strong.
        /// </summary>
        PassForward,
    }


    public interface ISubscription<in T>
    {
        void HandleNotification(T arg);
    }
}
