/*
 * Tracks whether the simulation or the real-time visualisation is running and announces each start
 * and stop on the message bus. Both toggle commands let a running mode be stopped at any time. A
 * mode can start only while the other is off and _hasElements returns true. Time and Speed travel
 * in the SimulationMessage, while Step and SetTime work only during a simulation. An abort message
 * from elsewhere switches real-time off and re-sends the stop.
 */
using System;
using System.Windows.Input;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Simulation;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// Starts and stops the modes that lay values over the worksheets: the simulation and the real-time visualisation
    /// of the device; either needs elements in the layout, and only one runs at a time
    /// </summary>
    public class OverlayViewModel : ViewModelBase
    {
        /// <summary>
        /// Called on every CanExecute check, so the toggles follow the layout's current contents.
        /// </summary>
        private readonly Func<bool> _hasElements;
        private readonly IMessageBus _messageBus;
        private bool _isSimulationActive;
        private bool _isRealTimeActive;
        private SimulationSpeed _speed = SimulationSpeed.Realtime;
        /// <summary>
        /// Set once at construction, not kept running; a simulation started later starts at this
        /// moment unless the user changes Time.
        /// </summary>
        private DateTime _time = DateTime.Now;

        public OverlayViewModel(Func<bool> hasElements, IMessageBus messageBus)
        {
            _hasElements = hasElements;
            _messageBus = messageBus;
            // Clears the flag and then broadcasts the stop, so other listeners see the same state
            // as a user toggle would give.
            messageBus.Register<RealTimeVisulizationAbortedMessage>(_ =>
                                                                    {
                                                                        IsRealTimeActive = false;
                                                                        messageBus.Send(new RealTimeVisulizationMessage(false));
                                                                    });
        }

        public bool IsSimulationActive
        {
            get { return _isSimulationActive; }
            private set { Set(_isSimulationActive, value, active => _isSimulationActive = active); }
        }

        public bool IsRealTimeActive
        {
            get { return _isRealTimeActive; }
            private set { Set(_isRealTimeActive, value, active => _isRealTimeActive = active); }
        }

        /// <summary>
        /// The speed of the next simulation: a running one keeps the speed it started with
        /// </summary>
        public SimulationSpeed Speed
        {
            get { return _speed; }
            // While a simulation runs, the setter passes the stored speed back in, so the new
            // value is dropped rather than queued; after stopping, it must be set again.
            set { Set(_speed, IsSimulationActive ? _speed : value, speed => _speed = speed); }
        }

        /// <summary>
        /// The time the simulation starts at, or is set to
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
            set { Set(_time, value, time => _time = time); }
        }

        public ICommand ToggleSimulation
        {
            get
            {
                return new RelayCommand(_ =>
                                        {
                                            // The flag flips before the send, so the message
                                            // carries the new state; a stop message also carries
                                            // Time and Speed.
                                            IsSimulationActive = !IsSimulationActive;
                                            _messageBus.Send(new SimulationMessage(IsSimulationActive, Time, Speed));
                                        },
                                        _ => IsSimulationActive || (!IsRealTimeActive && _hasElements()));
            }
        }

        public ICommand Step
        {
            // Stepping makes sense only in single-step mode; a realtime or faster simulation
            // advances on its own.
            get { return new SimpleMessageCommand<PerformSimulationStepMessage>(_messageBus, _ => IsSimulationActive && Speed == SimulationSpeed.SingleStep); }
        }

        public ICommand SetTime
        {
            // Sends the Time value currently in the field to the running simulation.
            get { return new RelayCommand(_ => _messageBus.Send(new AdjustSimulationTimeMessage(Time)), _ => IsSimulationActive); }
        }

        public ICommand ToggleRealTime
        {
            get
            {
                return new RelayCommand(_ =>
                                        {
                                            // As with the simulation, the flag flips first, so
                                            // RealTimeVisulizationMessage carries the new on or
                                            // off state.
                                            IsRealTimeActive = !IsRealTimeActive;
                                            _messageBus.Send(new RealTimeVisulizationMessage(IsRealTimeActive));
                                        },
                                        _ => IsRealTimeActive || (!IsSimulationActive && _hasElements()));
            }
        }
    }
}
