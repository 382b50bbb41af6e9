/*
 * Notify accepts an argument of any type T.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    public interface INotificator
    {
        void Notify<T>(T arg);
    }
}
