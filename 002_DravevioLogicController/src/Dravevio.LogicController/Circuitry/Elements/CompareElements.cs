/*
 * CompareElement reads its two ins, turns their values into a sign with Compare, and a predicate
 * given by each subclass maps that sign to the one-bit out. The six subclasses differ only in that
 * predicate.
 */
using System;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Compares its first in with its second; the one-bit out tells whether the comparison holds
    /// </summary>
    public abstract class CompareElement : ElementBase
    {
        /// <summary>
        /// The predicate tests the sign rather than -1 or 1, because CompareTo may return any
        /// negative or positive number.
        /// </summary>
        private readonly Func<int, bool> _holds;

        /// <param name="holds">whether the comparison holds for the sign of first compared to second</param>
        protected CompareElement(string name, Id id, Func<int, bool> holds)
            : base(name, id)
        {
            _holds = holds;
            // Both ins use InPoint's default datatype, so any two values can be wired in.
            Ins = new IInPoint[] { new InPoint(Id), new InPoint(Id) };
            Outs = new IOutPoint[] { new OutPoint(Id, Datatype.OneBit) };
        }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        protected override IComputable CreateComputer()
        {
            // values[0] and values[1] follow the order of Ins, so the first in is always the left
            // operand.
            return new ConditionComputer(this, () => Ins, values => _holds(Compare(values[0], values[1])));
        }

        private static int Compare(Value first, Value second)
        {
            var comparable = first.TheValue as IComparable;
            // Values of the same runtime type that implement IComparable use their own CompareTo.
            // Mixed or null values go through As<double>. For example, int 3 against double 2.5
            // gives 3.0 against 2.5, a positive sign.
            return comparable != null && second.TheValue != null && first.TheValue.GetType() == second.TheValue.GetType()
                ? comparable.CompareTo(second.TheValue)
                : first.As<double>().CompareTo(second.As<double>());
        }
    }

    public class EqualElement : CompareElement
    {
        public EqualElement(string name, Id id = null)
            : base(name, id, sign => sign == 0)
        {
        }
    }

    public class NotEqualElement : CompareElement
    {
        public NotEqualElement(string name, Id id = null)
            : base(name, id, sign => sign != 0)
        {
        }
    }

    /// <summary>
    /// For example, first 2 and second 5 give a negative sign, so the out is true.
    /// </summary>
    public class LowerThanElement : CompareElement
    {
        public LowerThanElement(string name, Id id = null)
            : base(name, id, sign => sign < 0)
        {
        }
    }

    public class LowerEqualElement : CompareElement
    {
        public LowerEqualElement(string name, Id id = null)
            : base(name, id, sign => sign <= 0)
        {
        }
    }

    public class GreaterThanElement : CompareElement
    {
        public GreaterThanElement(string name, Id id = null)
            : base(name, id, sign => sign > 0)
        {
        }
    }

    public class GreaterEqualElement : CompareElement
    {
        public GreaterEqualElement(string name, Id id = null)
            : base(name, id, sign => sign >= 0)
        {
        }
    }
}
