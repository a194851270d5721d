using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Sets the one-bit out of a logic or compare element from the values of the ins it uses
    /// </summary>
    public class ConditionComputer : ElementComputer
    {
        private readonly Func<IEnumerable<IInPoint>> _operands;
        private readonly Func<Value[], bool> _condition;

        public ConditionComputer(IElement element, Func<IEnumerable<IInPoint>> operands, Func<Value[], bool> condition)
            : base(element)
        {
            _operands = operands;
            _condition = condition;
        }

        public override void Compute()
        {
            var values = _operands().Select(point => Points.Get(point)).ToArray();
            Set(Element.Outs[0], Value.Create(_condition(values)), HasNewValue(Element.Ins));
        }
    }
}
