/*
 * Tracks the engine State and moves it forward on incoming commands, using transitions registered
 * through a fluent builder such as
 * With(State.Unloaded).On(EngineCommand.Load).To(State.Loaded).Push(). Under a lock, NextCommand
 * takes the first registered InternalState whose source state equals the current one and whose
 * predicate accepts the command. It runs that transition's action, adopts its target state and
 * reports the new state through the transition callback. When no registered transition matches,
 * the fixed command-to-state table is used only to re-announce the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Pipes
{
    public class StateMachine
    {
        private readonly IList<InternalState> _states = new List<InternalState>();

        /// <summary>
        /// The target state each command would lead to; it is used only to confirm a state the
        /// engine already holds and never changes _current.
        /// </summary>
        private readonly Dictionary<EngineCommand, State> _voidStateTransitions =
            new Dictionary<EngineCommand, State>
            {
                {EngineCommand.Load, State.Loaded},
                {EngineCommand.Run, State.Running},
                {EngineCommand.RunWithRestore, State.Running},
                {EngineCommand.Stop, State.Stopped},
                {EngineCommand.StopAndSave, State.Stopped},
                {EngineCommand.Unload, State.Unloaded}
            };

        private readonly Action<EngineStateData> _onStateTransition;
        private readonly object _lock = new object();

        private State _current;

        /// <summary>
        /// Initializes the instance of <see cref="StateMachine"/>.
        /// </summary>
        /// <param name="onStateTransition">Action executed on state transitions, if any is applied..</param>
        public StateMachine(Action<EngineStateData> onStateTransition = null, State defaultState = State.Unloaded)
        {
            _current = defaultState;
            // A no-op callback replaces null so later calls need no null check.
            _onStateTransition = onStateTransition ?? (a => { });
        }

        /// <summary>
        /// Gets the <see cref="State"/> o the Engine.
        /// </summary>
        public State Current { get { return _current; } }

        /// <summary>
        /// Transitions the State to the next one, as per <see cref="newCommand"/>.
        /// </summary>
        /// <param name="newCommand">The triggering command.</param>
        public void NextCommand(EngineCommand newCommand)
        {
            lock( _lock )
            {
                // Registration order decides between overlapping transitions, since the first
                // match wins.
                var internalState = _states.FirstOrDefault(s => s.State == _current && s.IsCommand(newCommand));
                if( internalState != null )
                {
                    // OnAction must run before NewState is read, because the target is written
                    // inside that action; with the Func-based To, the target is computed only at
                    // this point.
                    internalState.OnAction();
                    _current = internalState.NewState;

                    // The callback runs while the lock is held, so a concurrent NextCommand waits
                    // until it returns.
                    _onStateTransition(EngineStateData.FromState(_current));
                }
                else
                {
                    PerformVoidTransitionIfRequested(newCommand);
                }
            }
        }

        private void PerformVoidTransitionIfRequested(EngineCommand newCommand)
        {
            State nextState;
            if( _voidStateTransitions.TryGetValue(newCommand, out nextState) )
            {
                // For example, Run while already Running re-sends Running. Run while Stopped, with
                // no registered transition, sends nothing and leaves the state unchanged.
                if( nextState == _current )
                {
                    _onStateTransition(EngineStateData.FromState(nextState));
                }
            }
        }

        /// <summary>
        /// Only creates a builder; the transition takes effect once Push adds it.
        /// </summary>
        public InternalState With(State state)
        {
            return new InternalState(state, this);
        }

        public class InternalState
        {
            private readonly State _state;
            private readonly StateMachine _stateMachine;
            private State _newState;

            private Predicate<EngineCommand> _command;

            private Action _onAction;

            public InternalState(State state, StateMachine stateMachine)
            {
                _state = state;
                _stateMachine = stateMachine;
            }

            public State State { get { return _state; } }

            public StateMachine StateMachine { get { return _stateMachine; } }

            internal Predicate<EngineCommand> IsCommand { get { return _command; } }

            /// <summary>
            /// Each On call replaces the previous predicate, so one InternalState holds one
            /// condition. Both On and To need to be called before Push, because NextCommand invokes
            /// the predicate and the action directly.
            /// </summary>
            public InternalState On(Predicate<EngineCommand> command)
            {
                _command = command;

                return this;
            }

            public InternalState On(EngineCommand command)
            {
                _command = c => c == command;

                return this;
            }

            public InternalState To(State newState, Action action = null)
            {
                action = action ?? delegate { };

                // Wraps the optional action so the target state is stored only after it returns;
                // if the action throws, both NewState and _current stay unchanged.
                _onAction = () =>
                {
                    action();
                    _newState = newState;
                };

                return this;
            }

            public InternalState To(Func<State> onAction = null)
            {
                _onAction = () =>
                {
                    _newState = onAction();
                };

                return this;
            }

            public Action OnAction { get { return _onAction; } }

            public State NewState { get { return _newState; } }

            /// <summary>
            /// Adds the prepared <see cref="InternalState" /> to the states of the <see cref="StateMachine"/> and returns it.
            /// </summary>
            public StateMachine Push()
            {
                _stateMachine._states.Add(this);
                return _stateMachine;
            }
        }
    }
}
