/*
 * Declares arithmetic elements that differ only in their points and in what they hand
 * ArithmeticComputer: a function choosing which ins to read and in what order, a function from the
 * read numbers to the result, and optionally an overflow out and an error out. The ins chooser
 * runs at compute time, so showing or hiding ins changes the operands without a new computer.
 */
using System;
using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Augend and addends (the visible ins, 2 to 16) -> Sum, Overflow
    /// </summary>
    public class AddElement : ElementBase
    {
        public AddElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = CreateIns(16, 2);
            Outs = new IOutPoint[] { new OutPoint(Id), new OutPoint(Id, Datatype.OneBit) };
        }

        protected override IComputable CreateComputer()
        {
            // Only visible ins are summed: visible 1, 2 and 3 give 6, and a hidden in with a value
            // adds nothing. Outs[1] is handed over as the overflow out.
            return new ArithmeticComputer(this, () => Ins.Where(point => point.IsVisible), numbers => numbers.Sum(), Outs[1]);
        }
    }

    /// <summary>
    /// Minuend, Subtrahend -> Difference, Overflow
    /// </summary>
    public class SubtractionElement : ElementBase
    {
        public SubtractionElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id), new InPoint(Id) };
            Outs = new IOutPoint[] { new OutPoint(Id), new OutPoint(Id, Datatype.OneBit) };
        }

        protected override IComputable CreateComputer()
        {
            // Both ins are always read, the first minus the second: 7 and 10 give -3.
            return new ArithmeticComputer(this, () => Ins, numbers => numbers[0] - numbers[1], Outs[1]);
        }
    }

    /// <summary>
    /// Multiplicand and multipliers (the visible ins, 2 to 16) -> Product, Overflow
    /// </summary>
    public class MultiplicationElement : ElementBase
    {
        public MultiplicationElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = CreateIns(16, 2);
            Outs = new IOutPoint[] { new OutPoint(Id), new OutPoint(Id, Datatype.OneBit) };
        }

        protected override IComputable CreateComputer()
        {
            // The product starts from 1.0, so 2, 3 and 4 give 24.
            return new ArithmeticComputer(this, () => Ins.Where(point => point.IsVisible), numbers => numbers.Aggregate(1.0, (product, number) => product * number), Outs[1]);
        }
    }

    /// <summary>
    /// Dividend, Divisor -> Quotient, Overflow, Error (division by zero)
    /// </summary>
    public class DivisionElement : ElementBase
    {
        public DivisionElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id), new InPoint(Id) };
            Outs = new IOutPoint[] { new OutPoint(Id), new OutPoint(Id, Datatype.OneBit), new OutPoint(Id, Datatype.OneBit) };
        }

        protected override IComputable CreateComputer()
        {
            // A zero divisor yields null instead of a quotient. Outs[1] goes in as the overflow
            // out and Outs[2] as the error out.
            return new ArithmeticComputer(this, () => Ins, numbers => numbers[1] == 0 ? (double?)null : numbers[0] / numbers[1], Outs[1], Outs[2]);
        }
    }

    /// <summary>
    /// Dividend, Divisor -> Remainder, Error (division by zero)
    /// </summary>
    public class ModuloElement : ElementBase
    {
        public ModuloElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id), new InPoint(Id) };
            Outs = new IOutPoint[] { new OutPoint(Id), new OutPoint(Id, Datatype.OneBit) };
        }

        protected override IComputable CreateComputer()
        {
            // The named argument skips the overflow parameter, so Outs[1] becomes the error out.
            // With %, the sign follows the dividend, so -7 and 3 give -1.
            return new ArithmeticComputer(this, () => Ins, numbers => numbers[1] == 0 ? (double?)null : numbers[0] % numbers[1], error: Outs[1]);
        }
    }

    public class AbsElement : ElementBase
    {
        public AbsElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id) };
            Outs = new IOutPoint[] { new OutPoint(Id) };
        }

        protected override IComputable CreateComputer()
        {
            // No overflow or error out is passed, as the element has just the one out.
            return new ArithmeticComputer(this, () => Ins, numbers => Math.Abs(numbers[0]));
        }
    }

    /// <summary>
    /// Function (true: minimum, false: maximum) and the inputs (the visible ins, 2 to 16) -> Out
    /// </summary>
    public class MinMaxFinderElement : ElementBase
    {
        public MinMaxFinderElement(string name, Id id = null)
            : base(name, id)
        {
            // The hidden Function in is put before the sixteen data ins, so it is Ins[0] and they
            // sit at indexes 1 to 16. Its start value false selects the maximum.
            Ins = new IInPoint[] { new InPoint(Id, Datatype.OneBit) { IsVisible = false, Value = Value.Create(false) } }.Concat(CreateIns(16, 2)).ToArray();
            Outs = new IOutPoint[] { new OutPoint(Id) };
        }

        public IInPoint Function
        {
            get { return Ins[0]; }
        }

        protected override IComputable CreateComputer()
        {
            // Function is read even though it is hidden, and as the first read in it gives
            // numbers[0]. Any nonzero value picks the minimum of the rest, so Function true with 4
            // and 9 gives 4, and false gives 9.
            return new ArithmeticComputer(this, () => Ins.Where(point => point == Function || point.IsVisible),
                numbers => numbers[0] != 0 ? numbers.Skip(1).Min() : numbers.Skip(1).Max());
        }
    }

    /// <summary>
    /// Converts its Input into the datatype of its out: Input * Factor + Offset
    /// </summary>
    public class ConverterElement : ElementBase
    {
        public ConverterElement(string name, Id id = null)
            : base(name, id)
        {
            // Factor and Offset are hidden ins starting at 1.0 and 0.0, so at those values the out
            // equals the Input.
            Ins = new IInPoint[]
            {
                new InPoint(Id),
                new InPoint(Id) { IsVisible = false, Value = Value.Create(1.0) },
                new InPoint(Id) { IsVisible = false, Value = Value.Create(0.0) }
            };
            Outs = new IOutPoint[] { new OutPoint(Id) };
        }

        protected override IComputable CreateComputer()
        {
            // Input 5 with Factor 2 and Offset 3 gives 13.
            return new ArithmeticComputer(this, () => Ins, numbers => numbers[0] * numbers[1] + numbers[2]);
        }
    }
}
