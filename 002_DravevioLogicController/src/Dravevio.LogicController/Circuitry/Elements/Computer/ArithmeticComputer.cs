using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Computes the first out of a math element from the numbers of the ins it uses, in the out's datatype.
    /// A result beyond the datatype's range is limited to it and sets the overflow out; an operation without result
    /// (division by zero) sets the error out and leaves the result as it was.
    /// </summary>
    public class ArithmeticComputer : ElementComputer
    {
        private readonly Func<IEnumerable<IInPoint>> _operands;
        private readonly Func<double[], double?> _operation;
        private readonly IOutPoint _overflow;
        private readonly IOutPoint _error;

        public ArithmeticComputer(IElement element, Func<IEnumerable<IInPoint>> operands, Func<double[], double?> operation, IOutPoint overflow = null, IOutPoint error = null)
            : base(element)
        {
            _operands = operands;
            _operation = operation;
            _overflow = overflow;
            _error = error;
        }

        public override void Compute()
        {
            var isNew = HasNewValue(Element.Ins);
            var result = _operation(_operands().Select(point => Points.Get(point).As<double>()).ToArray());
            var fits = true;
            if (result.HasValue)
            {
                Value value;
                fits = Fit(result.Value, Element.Outs[0], out value);
                Set(Element.Outs[0], value, isNew);
            }
            else
            {
                Keep(Element.Outs[0]);
            }

            if (_overflow != null)
                Set(_overflow, Value.Create(!fits), isNew);
            if (_error != null)
                Set(_error, Value.Create(!result.HasValue), isNew);
        }
    }
}
