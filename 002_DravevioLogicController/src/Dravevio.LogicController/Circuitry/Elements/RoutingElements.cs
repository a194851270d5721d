using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// In, Control -> Out: passes the In while the Control is true
    /// </summary>
    public class GateElement : ElementBase
    {
        public GateElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id), new InPoint(Id, Datatype.OneBit) };
            Outs = new IOutPoint[] { new OutPoint(Id) };
            ControlTriggersCalculation = new Parameter<bool>(false, false);
            Parameters = new IParameter[] { ControlTriggersCalculation };
        }

        /// <summary>
        /// A new Control value passes the In on while the gate is open, as a new In value does
        /// </summary>
        public IParameter<bool> ControlTriggersCalculation { get; private set; }

        protected override IComputable CreateComputer()
        {
            return new PassComputer(this, () => this.ValueOrDefault(Ins[1]).As<bool>() ? Ins[0] : null, Ins[1], () => ControlTriggersCalculation.Value);
        }
    }

    /// <summary>
    /// In -> Out: passes the In unless its value is the blocked value
    /// </summary>
    public class FilterElement : ElementBase
    {
        public FilterElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id) };
            Outs = new IOutPoint[] { new OutPoint(Id) };
            BlockedValue = new Parameter<FilterValue>(FilterValue.None, FilterValue.None);
            Parameters = new IParameter[] { BlockedValue };
        }

        public IParameter<FilterValue> BlockedValue { get; private set; }

        protected override IComputable CreateComputer()
        {
            return new PassComputer(this, () => IsBlocked(this.ValueOrDefault(Ins[0])) ? null : Ins[0]);
        }

        private bool IsBlocked(Value value)
        {
            return BlockedValue.Value != FilterValue.None && value == Value.Cast(BlockedValue.Value == FilterValue.One ? 1 : 0, value.DataType);
        }
    }

    /// <summary>
    /// Path, Input 0 ... Input n (the visible ins, 2 to 16) -> Output, Error (the path selects no input)
    /// </summary>
    public class MultiplexerElement : ElementBase
    {
        public MultiplexerElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id) }.Concat(CreateIns(16, 2)).ToArray();
            Outs = new IOutPoint[] { new OutPoint(Id), new OutPoint(Id, Datatype.OneBit) };
        }

        protected override IComputable CreateComputer()
        {
            return new PassComputer(this, () => Selected(this), Ins[0], () => true, Outs[1]);
        }

        /// <summary>
        /// The visible input that the path selects, null when there is none
        /// </summary>
        internal static IInPoint Selected(IElement element)
        {
            var index = element.ValueOrDefault(element.Ins[0]).As<long>();
            var inputs = element.Ins.Skip(1).Where(point => point.IsVisible).ToList();
            return index >= 0 && index < inputs.Count ? inputs[(int)index] : null;
        }
    }

    /// <summary>
    /// Path, Input 0 ... Input n -> Output; a new path passes the selected input on only with SendTrigger
    /// </summary>
    public class SimpleMultiplexerElement : ElementBase
    {
        public SimpleMultiplexerElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id) }.Concat(CreateIns(16, 2)).ToArray();
            Outs = new IOutPoint[] { new OutPoint(Id) };
            SendTrigger = new Parameter<bool>(false, false);
            Parameters = new IParameter[] { SendTrigger };
        }

        /// <summary>
        /// Output of the selected input if the path is changed and the input has no new value
        /// </summary>
        public IParameter<bool> SendTrigger { get; private set; }

        protected override IComputable CreateComputer()
        {
            return new PassComputer(this, () => MultiplexerElement.Selected(this), Ins[0], () => SendTrigger.Value);
        }
    }
}
