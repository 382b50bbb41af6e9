/*
 * Maps action ids to callbacks and runs them on request, with standard actions and custom actions
 * kept in two separate dictionaries. Each RegisterAction overload stores either a parameterless
 * Action or an Action that takes a manual DTM operation and its cancellation token. Each Execute
 * overload looks the id up and runs the callback only if it has the shape that overload expects.
 * CustomActionId overloads cast to int and forward, so a CustomActionId and its integer value
 * share one entry. Dispose empties both maps, after which every Execute reports the action as not
 * found.
 */
namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.Functions;

    public class CustomActionRouter : IDisposable
    {
        #region Private Fields
        /// <summary>
        /// Values are typed object so one map can hold both delegate shapes; whether the shape
        /// matches is checked only at Execute time.
        /// </summary>
        private readonly Dictionary<StandardActionId, object> _StandardActions;
        /// <summary>
        /// Keyed by plain int, so the int overloads can register ids that the CustomActionId enum
        /// does not define.
        /// </summary>
        private readonly Dictionary<int, object> _CustomActions;
        #endregion

        #region Constructors
        public CustomActionRouter()
        {
            _StandardActions = new Dictionary<StandardActionId, object>();
            _CustomActions = new Dictionary<int, object>();
        }
        #endregion

        #region Properties
        public bool AnyStandardActionRegistered { get { return _StandardActions.Any(); } }
        public bool AnyCustomActionRegistered { get { return _CustomActions.Any(); } }
        #endregion

        #region Public Methods
        public void RegisterAction(StandardActionId actionId, Action processingAction)
        {
            // Indexer assignment replaces any callback already registered under the same id
            // instead of throwing, so the last registration wins.
            _StandardActions[actionId] = processingAction;
        }

        public void RegisterAction(int actionId, Action processingAction)
        {
            _CustomActions[actionId] = processingAction;
        }

        public void RegisterAction(CustomActionId actionId, Action processingAction)
        {
            RegisterAction((int)actionId, processingAction);
        }

        public void RegisterAction(StandardActionId actionId, Action<ManualDtmOperation, DtmOperationCancellationToken> processingAction)
        {
            _StandardActions[actionId] = processingAction;
        }

        public void RegisterAction(int actionId, Action<ManualDtmOperation, DtmOperationCancellationToken> processingAction)
        {
            _CustomActions[actionId] = processingAction;
        }

        public void RegisterAction(CustomActionId actionId, Action<ManualDtmOperation, DtmOperationCancellationToken> processingAction)
        {
            RegisterAction((int)actionId, processingAction);
        }

        public void Execute(StandardActionId actionId)
        {
            _StandardActions.TryGetValue(actionId, out var processingMethod);

            // A missing id leaves processingMethod null, which fails this type test just as a
            // callback of the other shape does; the null check below tells the two cases apart.
            // For example, a callback registered through the two-argument overload and executed
            // here throws the invalid signature error.
            if (!(processingMethod is Action processingAction))
            {
                if (processingMethod != null)
                {
                    throw new InvalidOperationException($"The StandardAction={actionId} processing method has invalid signature.");
                }

                throw new InvalidOperationException($"The StandardAction={actionId} processing method not found.");
            }

            processingAction();
        }

        public void Execute(int actionId)
        {
            _CustomActions.TryGetValue(actionId, out var processingMethod);

            if (!(processingMethod is Action processingAction))
            {
                var actionIdTxt = actionId.ToString();

                // try to get action name, if this is a predefined fdt action
                if (Enum.TryParse(actionIdTxt, out CustomActionId caId))
                {
                    actionIdTxt = caId.ToString();
                }

                if (processingMethod != null)
                {
                    throw new InvalidOperationException($"The CustomAction={actionId} processing method has invalid signature.");
                }

                throw new InvalidOperationException($"The CustomAction={actionIdTxt} processing method not found.");
            }

            processingAction();
        }

        public void Execute(CustomActionId actionId)
        {
            Execute((int)actionId);
        }

        public void Execute(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, StandardActionId actionId)
        {
            _StandardActions.TryGetValue(actionId, out var processingMethod);

            // Only the two-argument shape passes here, so an id registered with a parameterless
            // Action throws the invalid signature error.
            if (!(processingMethod is Action<ManualDtmOperation, DtmOperationCancellationToken> processingAction))
            {
                if (processingMethod != null)
                {
                    throw new InvalidOperationException($"The StandardAction={actionId} processing method has invalid signature.");
                }

                throw new InvalidOperationException($"The StandardAction={actionId} processing method not found.");
            }

            processingAction(context, cancellationToken);
        }

        public void Execute(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, int actionId)
        {
            _CustomActions.TryGetValue(actionId, out var processingMethod);

            if (!(processingMethod is Action<ManualDtmOperation, DtmOperationCancellationToken> processingAction))
            {
                var actionIdTxt = actionId.ToString();

                // try to get action name, if this is a predefined fdt action
                if (Enum.TryParse(actionIdTxt, out CustomActionId caId))
                {
                    actionIdTxt = caId.ToString();
                }

                if (processingMethod != null)
                {
                    throw new InvalidOperationException($"The CustomAction={actionId} processing method has invalid signature.");
                }

                throw new InvalidOperationException($"The CustomAction={actionIdTxt} processing method not found.");
            }

            processingAction(context, cancellationToken);
        }

        public void Execute(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, CustomActionId actionId)
        {
            Execute(context, cancellationToken, (int)actionId);
        }

        /// <summary>
        /// Clearing drops the router's references to all registered callbacks, and callbacks can be
        /// registered again afterwards.
        /// </summary>
        public void Dispose()
        {
            _StandardActions.Clear();
            _CustomActions.Clear();
        }
        #endregion
    }
}
