/*
 * Adds helpers that apply a signal to a CommunicationStateMachine. One applies it directly and
 * logs the state before and after. The other first checks whether the signal is allowed and runs
 * the caller's action only then.
 */
using System;
using System.Globalization;
using ZenbeFen.FdiDtm.Core.Monads;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using JetBrains.Annotations;

namespace ZenbeFen.FdiDtm.CommunicationManagement.Extensions
{
	internal static class CommunicationStateMachineExtension
	{
		public static void DoTransitionWithLog(this CommunicationStateMachine dtmStateMachine, CommunicationSignal signal)
		{
			var before = dtmStateMachine.CurrentState;

			dtmStateMachine.DoTransition(signal);

			var after = dtmStateMachine.CurrentState;

			dtmStateMachine.Logger.LogError(typeof(CommunicationStateMachine), 
				$"Transition done signal={signal}: {before} ==> {after}");
		}

		public static bool TryDoTransition(this CommunicationStateMachine dtmStateMachine, CommunicationSignal signal, [CanBeNull] Action action, [CanBeNull] object loggingContext = null)
		{
			var transition = dtmStateMachine.BeginTransition(signal);
			try
			{
				var canTransition = transition.Allowed;
				if (canTransition)
				{
					// The action runs before Finish. If it throws, Finish is skipped, but the
					// finally block still runs.
					action?.Invoke();
					transition.Finish();
				}
				else if (dtmStateMachine.Logger.IsLogErrorEnabled)
				{
					var message = string.Format(CultureInfo.InvariantCulture, "[{0}] The '{1}' signal is not allowed in the state: {2}.", dtmStateMachine.Name, signal, dtmStateMachine.CurrentState);
					// A null context falls back to the state machine type.
					loggingContext = loggingContext ?? typeof(CommunicationStateMachine);
					dtmStateMachine.Logger.LogError(loggingContext, message);
				}

				return canTransition;
			}
			finally
			{
				// This runs on every exit path, including a thrown action. That way a parallel
				// transition has completed before the method returns or the exception propagates.
				if (transition.IsParallel)
					transition.Wait();
			}
		}
	}
}
