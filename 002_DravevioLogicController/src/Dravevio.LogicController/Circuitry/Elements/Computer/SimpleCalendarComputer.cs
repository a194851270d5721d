/*
 * Switches the out of a calendar element on inside a weekday range and a time range taken from its
 * start and end ins, and off outside them. It is also off when the active in is false, which it is
 * taken to be true while not given. _isOn remembers the last state and is null until the first
 * computation or after a reset. The out is marked old while the state stays the same.
 */
using Dravevio.LogicController.Circuitry.Values;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Circuitry
{
    public class SimpleCalendarComputer : IComputable
    {
        private static readonly Value _defaultActive = Value.Create(true);
        private readonly SimpleCalendarElement _element;
        private bool? _isOn;

        public SimpleCalendarComputer(SimpleCalendarElement element)
        {
            _element = element;
            PointValue = new ConnectionPointValueProvider(element);
        }

        protected ConnectionPointValueProvider PointValue { get; private set; }

        public void Compute()
        {
            var isOn = IsOn(_element.Context.DateTimeProvider.Now);
            _element.Out.Value = isOn == _isOn ? Value.Create(isOn).AsOld() : Value.Create(isOn);
            _isOn = isOn;
        }

        /// <summary>
        /// Tells whether computing at the given time would switch the out, without setting it.
        /// </summary>
        public bool WouldChange(System.DateTime now)
        {
            return IsOn(now) != _isOn;
        }

        protected virtual bool IsOn(System.DateTime now)
        {
            var start = PointValue.Get(_element.Start).As<Time>();
            var end = PointValue.Get(_element.End).As<Time>();

            return PointValue.Get(_element.Active, _defaultActive).As<bool>()
                   && (start.Day == DayOfWeek.None || now.DayOfWeek.IsBetween(start.Day, end.Day))
                   && (PointValue.Get(_element.WholeTime).As<bool>() || now.IsInTimeRange(start, end));
        }

        public void Reset(bool withTriggerChanged)
        {
            _isOn = null;
            _element.Out.Value = null;
        }
    }
}
