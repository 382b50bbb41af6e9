/*
 * Turns messages into manual DTM operations through handlers keyed by each message's exact runtime
 * type. EnqueueMessageList skips any message with no handler or that CanExecutePredicateFunction
 * rejects. Each remaining message is started as one operation in the processor's ExecutionGroup,
 * named after the message type's short name. The predicate accepts everything by default. After
 * Release clears the handler table, EnqueueMessageList ignores its input.
 */
namespace ZenbeFen.FdiDtm.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using JetBrains.Annotations;

    internal class DtmMessageProcessor<TMessage> : DtmService
        where TMessage : class
    {
        /// <summary>
        /// This is not readonly because Release sets it to null.
        /// </summary>
        private Dictionary<Type, Action<TMessage, ManualDtmOperation, DtmOperationCancellationToken>> _MessageHandlers;

        public DtmMessageProcessor(IDtmServiceEnvironment env, DtmOperationExecutionGroup exg)
            : base(env)
        {
            _MessageHandlers = new Dictionary<Type, Action<TMessage, ManualDtmOperation, DtmOperationCancellationToken>>();
            ExecutionGroup = exg;
            CanExecutePredicateFunction = _ => true;
        }

        public override void Release()
        {
            // Once this is null, the null check in EnqueueMessageList turns every later call into
            // a no-op.
            _MessageHandlers = null;
            base.Release();
        }

        public DtmOperationExecutionGroup ExecutionGroup { get; }

        [NotNull]
        public Func<TMessage, bool> CanExecutePredicateFunction { get; set; }

        public void RegisterMessageHandler<T>(Action<TMessage, ManualDtmOperation, DtmOperationCancellationToken> messageHandler)
            where T : TMessage
        {
            if (messageHandler == null)
            {
                throw new ArgumentNullException(nameof(messageHandler));
            }
            _MessageHandlers[typeof(T)] = messageHandler;
        }

        public IEnumerable<Type> GetRegisteredMessageTypes()
        {
            // Returns a copied array, so later registrations do not change a list a caller is
            // already walking.
            return _MessageHandlers.Keys.ToArray();
        }

        public bool AreAllMessagesRegistered(IEnumerable<TMessage> messages)
        {
            var types = GetRegisteredMessageTypes().ToArray();
            // This uses exact type equality, so a derived message type counts as unregistered, and
            // an empty message set returns true.
            return messages.All(message => types.Any(type => (type == message.GetType())));
        }

        public void UnregisterMessageHandler<T>()
            where T : TMessage
        {
            _MessageHandlers.Remove(typeof(T));
        }

        public void EnqueueMessageList(IEnumerable<TMessage> list, object asyncState = null)
        {
            if (list != null && _MessageHandlers != null)
            {
                foreach (var message in list)
                {
                    // Messages with no handler for their exact type are skipped without any error.
                    if (_MessageHandlers.TryGetValue(message.GetType(), out var messageHandler))
                    {
                        if (CanExecutePredicateFunction(message))
                        {
                            // Each accepted message gets its own operation, and the handler runs
                            // only when that operation begins, not during this loop.
                            EnqueueOperation(message.GetType().Name,
                                             (context, cancelToken) =>
                                             {
                                                 // The lambda captures this iteration's message and
                                                 // handler, so each operation processes its own
                                                 // message.
                                                 messageHandler(message, context, cancelToken);
                                             }, asyncState);
                        }
                    }
                }
            }
        }

        public ManualDtmOperation EnqueueOperation(string operationName, Action<ManualDtmOperation, DtmOperationCancellationToken> operationAction, object asyncState = null)
        {
            // Every operation started this way shares the processor's single ExecutionGroup and
            // carries the caller's asyncState.
            return StartManual(operationName, ExecutionGroup, operationAction, asyncState: asyncState);
        }
    }
}
