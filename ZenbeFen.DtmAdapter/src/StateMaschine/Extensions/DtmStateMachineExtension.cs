/*
 * Runs a signal through the DTM state machine, executes an optional action only when the
 * transition is allowed, and reports whether it was.
 */
using ZenbeFen.DtmAdapter.Managers;
using Fdt.Dtm.CommonComponent.Infrastructure.StateMachines;
using System;
using System.Globalization;

namespace ZenbeFen.DtmAdapter.StateMaschine.Extensions
{
    static class DtmStateMachineExtension
    {
        public static bool TryDoTransition(this DtmStateMachine dtmStateMachine,
          DtmSignal signal,
          Action action,
          object loggingContext = null)
        {
            // If the action throws, Finish is skipped and the exception propagates, but the
            // finally block still waits for a parallel transition before returning.
            Transition<DtmState, DtmSignal> transition = dtmStateMachine.BeginTransition(signal);
            bool allowed;
            try
            {
                allowed = transition.Allowed;
                if (allowed)
                {
                    Action action1 = action;
                    if (action1 != null)
                        action1();
                    transition.Finish();
                }
                else
                {
                    // A rejected signal is not an exception: it is logged, with the state machine
                    // type as context when none is given, and false is returned.
                    if (dtmStateMachine.Logger.IsLogErrorEnabled)
                    {
                        string message = string.Format(CultureInfo.InvariantCulture, "[{0}] The '{1}' signal is not allowed in the state: {2}.", (object)dtmStateMachine.Name, (object)signal, (object)dtmStateMachine.CurrentState);
                        if (loggingContext == null)
                            loggingContext = (object)typeof(DtmStateMachine);
                        dtmStateMachine.Logger.LogError(loggingContext, message);
                    }
                }
            }
            finally
            {
                if (transition.IsParallel)
                    transition.Wait();
            }
            return allowed;
        }

        /// <summary>
        /// Fires the signal with no action, so the result only tells whether the state machine
        /// accepted it.
        /// </summary>
        public static bool TryDoTransition(this DtmStateMachine dtmStateMachine,
          DtmSignal signal,
          object loggingContext = null)
        {
            return dtmStateMachine.TryDoTransition(signal, (Action)null, loggingContext);
        }
    }
}
