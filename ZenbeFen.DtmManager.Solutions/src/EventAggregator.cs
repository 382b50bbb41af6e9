/*
 * Provides string-keyed publish/subscribe by forwarding both calls to one private Mediator, so
 * subscribers and publishers sharing an instance meet there.
 */
using System;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Mediators;

namespace ZenbeFen.DtmManager.Solutions
{
    public class EventAggregator: IEventAggregator
    {
        private readonly Mediator _Mediator = new Mediator();

        public void Subscribe(string message, Action<object> action,bool persist=false)
        {
            // The Mediator takes the action first and the message second, the reverse of this
            // method's order.
            _Mediator.Subscribe(action, message, persist);
        }

        public void Publish(string message, object arg)
        {
            _Mediator.Notify(message, arg);
        }
    }
}
