/*
 * Rewrites a message sequence into a new FdtList in the same order. Each message goes through the
 * handler registered for its exact runtime type, and its return value takes the message's place.
 * Messages with no matching handler are copied through unchanged.
 */
namespace ZenbeFen.FdiDtm.Core
{
    using System;
    using System.Collections.Generic;
    using Fdt;

    internal sealed class DtmMessageInterceptor<TMessage>
        where TMessage : FdtDatatype<TMessage>
    {
        private readonly Dictionary<Type, Func<TMessage, TMessage>> _MessageHandlers;

        public DtmMessageInterceptor(IDtmServiceEnvironment env)
        {
            _MessageHandlers = new Dictionary<Type, Func<TMessage, TMessage>>();
        }

        public void RegisterMessageHandler<T>(Func<TMessage, TMessage> messageHandler)
            where T : TMessage
        {
            if (messageHandler == null)
            {
                throw new ArgumentNullException(nameof(messageHandler));
            }
            // Registering the same type again replaces the earlier handler, and the key is
            // typeof(T), so subclasses of T are not matched.
            _MessageHandlers[typeof(T)] = messageHandler;
        }

        public FdtList<TMessage> Modify(IEnumerable<TMessage> list)
        {
            FdtList<TMessage> result = new FdtList<TMessage>();

            foreach (TMessage message in list)
            {
                // The lookup uses the exact runtime type, so a null message would throw here.
                if (_MessageHandlers.TryGetValue(message.GetType(), out var messageHandler))
                {
                    var newMessage = messageHandler(message);
                    result.Add(newMessage);
                }
                else
                {
                    result.Add(message);
                }
            }

            return result;
        }
    }
}
