using System;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Passes the value of a selected in to the first out of a routing element; while nothing is selected the out keeps its value.
    /// The value passed on is new when the selected in got a new value or when the trigger in got one and may trigger.
    /// </summary>
    public class PassComputer : ElementComputer
    {
        private readonly Func<IInPoint> _select;
        private readonly IInPoint _trigger;
        private readonly Func<bool> _mayTrigger;
        private readonly IOutPoint _error;

        /// <param name="select">the in to pass, null for none</param>
        /// <param name="error">an out set when nothing is selected</param>
        public PassComputer(IElement element, Func<IInPoint> select, IInPoint trigger = null, Func<bool> mayTrigger = null, IOutPoint error = null)
            : base(element)
        {
            _select = select;
            _trigger = trigger;
            _mayTrigger = mayTrigger;
            _error = error;
        }

        public override void Compute()
        {
            var selected = _select();
            if (_error != null)
                Set(_error, Value.Create(selected == null), HasNewValue(Element.Ins));
            if (selected == null)
            {
                Keep(Element.Outs[0]);
                return;
            }

            var triggered = _trigger != null && _mayTrigger() && HasNewValue(new[] { _trigger });
            Set(Element.Outs[0], Points.Get(selected).Clone(), triggered || HasNewValue(new[] { selected }));
        }
    }
}
