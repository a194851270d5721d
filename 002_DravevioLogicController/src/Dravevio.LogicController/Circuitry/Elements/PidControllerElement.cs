/*
 * Declares the PID controller element: six input points, one output point and four parameters. A
 * PidControllerComputer created in Bind does the calculation and holds the runtime data that the
 * persistence members forward to. The named input properties are fixed positions in Ins, so the
 * order of the constructor array defines which input is the setpoint, actual value, gain, times
 * and reset.
 */
using System;
using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    public class PidControllerElement : IElement,IWithComputer, IAffectsCalculation, Dravevio.LogicController.RuntimeData.IRuntimeDataProvider, IId
    {
        private IContext _context;
        private PidControllerComputer _computer;

        public PidControllerElement(string name = "PidController", Id id = null)
        {
            Id = id ?? Id.New();
            Name = name;
            // Order: setpoint, actual value, proportional coefficient (90.0), integral time
            // (60.0), derivative time (1.0) and reset bit; the gain and time inputs start hidden
            // with those values preset.
            Ins = new[]
                        {
                            new InPoint(Id, Datatype.Any),
                            new InPoint(Id, Datatype.Any),
                            new InPoint(Id, Datatype.Any) { IsVisible = false, CanEditVisibility = true, Value = Value.Create(90.0) },
                            new InPoint(Id, Datatype.Any) { IsVisible = false, CanEditVisibility = true, Value = Value.Create(60.0) },
                            new InPoint(Id, Datatype.Any) { IsVisible = false, CanEditVisibility = true, Value = Value.Create(1.0) },
                            new InPoint(Id, Datatype.OneBit)
                        };
            // Any-typed output; the computer resolves its concrete datatype from the link.
            Outs = new IOutPoint[] {new OutPoint(Id, Datatype.Any)};

            // Starts as a P-only controller with anti-windup on and limits 0 to 255; the computer
            // tests Type for the PI and PD flags.
            Type = new Parameter<PidControllerType>(PidControllerType.P, PidControllerType.P);
            AntiWindUp = new Parameter<bool>(true, true);
            UpperLimit = new Parameter<double>(255, 255);
            LowerLimit = new Parameter<double>(0, 0);
        }

        public Id Id { get; set; }

        public string Name { get; set; }

        public IInPoint[] Ins { get; private set; }
        public IOutPoint[] Outs { get; private set; }

        public IParameter<PidControllerType> Type { get; private set; }
        public IParameter<bool> AntiWindUp { get; private set; }

        public IParameter<double> LowerLimit { get; private set; }

        public IParameter<double> UpperLimit { get; private set; }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        public IInPoint Setpoint
        {
            get { return Ins[0]; }
        }

        public IInPoint ActualValue
        {
            get { return Ins[1]; }
        }

        public IInPoint PropportionalCoefficient
        {
            get { return Ins[2]; }
        }

        public IInPoint IntegralTime
        {
            get { return Ins[3]; }
        }

        public IInPoint DerivativeTime
        {
            get { return Ins[4]; }
        }

        /// <summary>
        /// The only one-bit input; a true value stops integration and zeros the stored integral.
        /// </summary>
        public IInPoint Reset
        {
            get { return Ins[5]; }
        }

        /// <summary>
        /// Creates the computer that reads these points and parameters; the persistence members
        /// cast it, so they need this call first.
        /// </summary>
        public void Bind(IContext context)
        {
            _context = context;
            _computer = new PidControllerComputer(this);
        }

        public IParameter[] Parameters
        {
            get { return new IParameter[] { Type, AntiWindUp,LowerLimit,UpperLimit }; }
        }

        public IComputable GetComputer()
        {
            return _computer;
        }

        public IContext Context
        {
            get { return _context; }
        }

        public override string ToString()
        {
            return string.Format("PidController: {0}", Name);
        }

        /// <summary>
        /// Returning true for any time keeps the controller computed each cycle, and its integral
        /// and derivative terms are scaled by the elapsed time between those computations.
        /// </summary>
        public bool RequiresRecalculation(DateTime now)
        {
            return true;
        }

        public bool HasChanged { get { return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).HasChanged; } }

        public byte[] Persist()
        {
            return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).Persist();
        }

        public void Restore(byte[] data)
        {
            ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).Restore(data);
        }

        public System.Collections.Generic.IEnumerable<Dravevio.LogicController.RuntimeData.PersistableData> Persistables
        {
            get { return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).Persistables; }
        }

        public void SetPersistableValue(string key, object value)
        {
            ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).SetPersistableValue(key, value);
        }

        public object GetPersistableValue(string key)
        {
            return ((Dravevio.LogicController.RuntimeData.IRuntimeDataProvider)_computer).GetPersistableValue(key);
        }
    }
}
