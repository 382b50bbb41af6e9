// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Infrastructure.StateMachines (StateMachine<,>,
// Transition<,>, InvalidStateException): a table of allowed signals per state, with exclusive transitions that change
// the state and parallel ones that leave it as it is.
namespace Fdt.Dtm.CommonComponent.Infrastructure.StateMachines
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Fdt.Dtm.CommonComponent.Contract;

    /// <summary>A signal that is not allowed in the current state.</summary>
    [Serializable]
    public class InvalidStateException : InvalidOperationException
    {
        public InvalidStateException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The signals a state allows.</summary>
    public sealed class StateConfiguration<TState, TSignal>
    {
        internal readonly Dictionary<TSignal, TState> Targets = new Dictionary<TSignal, TState>();
        internal readonly HashSet<TSignal> Parallel = new HashSet<TSignal>();

        /// <summary><paramref name="signal"/> moves the machine to <paramref name="target"/>.</summary>
        public StateConfiguration<TState, TSignal> Allow(TSignal signal, TState target)
        {
            Targets[signal] = target;
            return this;
        }

        /// <summary><paramref name="signal"/> is allowed, may run alongside others and keeps the state.</summary>
        public StateConfiguration<TState, TSignal> AllowParallel(TSignal signal)
        {
            Parallel.Add(signal);
            return this;
        }
    }

    /// <summary>
    /// A transition begun by <see cref="StateMachine{TState,TSignal}.BeginTransition"/>. An allowed exclusive transition
    /// holds the machine until <see cref="Finish"/>; a parallel one ends with <see cref="Wait"/>.
    /// </summary>
    public sealed class Transition<TState, TSignal>
    {
        private readonly StateMachine<TState, TSignal> _Machine;
        private readonly TState _Target;
        private int _Ended;

        internal Transition(StateMachine<TState, TSignal> machine, TSignal signal, bool allowed, bool isParallel, TState target)
        {
            _Machine = machine;
            Signal = signal;
            Allowed = allowed;
            IsParallel = isParallel;
            _Target = target;
        }

        public TSignal Signal { get; }
        public bool Allowed { get; }
        public bool IsParallel { get; }

        /// <summary>Completes an allowed exclusive transition: the machine enters the target state.</summary>
        public void Finish()
        {
            if (Allowed && !IsParallel && Interlocked.Exchange(ref _Ended, 1) == 0)
            {
                _Machine.Enter(_Target);
            }
        }

        /// <summary>Ends a parallel transition; it holds nothing, so nothing is left to do.</summary>
        public void Wait()
        {
        }
    }

    /// <summary>State machine over <typeparamref name="TState"/> driven by <typeparamref name="TSignal"/>.</summary>
    public class StateMachine<TState, TSignal>
    {
        private readonly Dictionary<TState, StateConfiguration<TState, TSignal>> _Configurations = new Dictionary<TState, StateConfiguration<TState, TSignal>>();
        private readonly SemaphoreSlim _Exclusive = new SemaphoreSlim(1, 1);
        private TState _CurrentState;

        public string Name { get; set; }
        public IDtmLogger Logger { get; set; }
        public Action<TState> CurrentStateChanged { get; set; }
        public TState CurrentState => _CurrentState;

        public StateConfiguration<TState, TSignal> Configure(TState state)
        {
            if (!_Configurations.TryGetValue(state, out var configuration))
            {
                configuration = new StateConfiguration<TState, TSignal>();
                _Configurations.Add(state, configuration);
            }
            return configuration;
        }

        /// <summary>Enters the first state.</summary>
        public void Start(TState initialState)
        {
            Enter(initialState, false);
        }

        public Transition<TState, TSignal> BeginTransition(TSignal signal)
        {
            _Exclusive.Wait();
            _Configurations.TryGetValue(_CurrentState, out var configuration);
            if (configuration != null && configuration.Parallel.Contains(signal))
            {
                _Exclusive.Release();
                return new Transition<TState, TSignal>(this, signal, true, true, _CurrentState);
            }
            if (configuration != null && configuration.Targets.TryGetValue(signal, out var target))
            {
                return new Transition<TState, TSignal>(this, signal, true, false, target);
            }
            _Exclusive.Release();
            return new Transition<TState, TSignal>(this, signal, false, false, default(TState));
        }

        /// <summary>Performs <paramref name="signal"/>; throws <see cref="InvalidStateException"/> when the state does not allow it.</summary>
        public void DoTransition(TSignal signal)
        {
            var transition = BeginTransition(signal);
            if (!transition.Allowed)
            {
                throw new InvalidStateException($"[{Name}] The '{signal}' signal is not allowed in the state: {_CurrentState}.");
            }
            transition.Finish();
            transition.Wait();
        }

        internal void Enter(TState state, bool release = true)
        {
            var previous = _CurrentState;
            _CurrentState = state;
            if (release)
            {
                _Exclusive.Release();
            }
            Logger?.LogVerbose(this, "[{0}] {1} ==> {2}", Name, previous, state);
            CurrentStateChanged?.Invoke(state);
        }
    }
}
