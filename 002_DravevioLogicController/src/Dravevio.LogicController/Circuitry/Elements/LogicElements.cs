using System;
using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// A logic element: one-bit ins (the visible ones count, 2 to 16 of them) and a one-bit out
    /// </summary>
    public abstract class LogicElement : ElementBase
    {
        public const int MaxInCount = 16;
        private readonly Func<int, int, bool> _function;

        /// <param name="function">the out from the number of true ins and the number of ins</param>
        protected LogicElement(string name, Id id, Func<int, int, bool> function, int inCount = MaxInCount)
            : base(name, id)
        {
            _function = function;
            Ins = CreateIns(inCount, 2, Datatype.OneBit);
            Outs = new IOutPoint[] { new OutPoint(Id, Datatype.OneBit) };
        }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        protected override IComputable CreateComputer()
        {
            return new ConditionComputer(this, () => Ins.Where(point => point.IsVisible), values => _function(values.Count(value => value.As<bool>()), values.Length));
        }
    }

    public class AndElement : LogicElement
    {
        public AndElement(string name, Id id = null)
            : base(name, id, (trues, count) => trues == count)
        {
        }
    }

    public class OrElement : LogicElement
    {
        public OrElement(string name, Id id = null)
            : base(name, id, (trues, count) => trues > 0)
        {
        }
    }

    public class XOrElement : LogicElement
    {
        public XOrElement(string name, Id id = null)
            : base(name, id, (trues, count) => trues % 2 == 1)
        {
        }
    }

    /// <summary>
    /// True when exactly one in is true
    /// </summary>
    public class OneHotElement : LogicElement
    {
        public OneHotElement(string name, Id id = null)
            : base(name, id, (trues, count) => trues == 1)
        {
        }
    }

    public class NotElement : LogicElement
    {
        public NotElement(string name, Id id = null)
            : base(name, id, (trues, count) => trues == 0, 1)
        {
        }
    }
}
