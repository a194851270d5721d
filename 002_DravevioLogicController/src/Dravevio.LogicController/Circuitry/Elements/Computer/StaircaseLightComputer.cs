/*
 * A staircase light: a new on value on the trigger starts a timer of the time in's seconds, 180 by
 * default, and is passed to the out. A new off value stops the timer. When the time runs out, the
 * out falls back to the default of the trigger's datatype.
 */
namespace Dravevio.LogicController.Circuitry
{
    public class StaircaseLightComputer : TimerComputer
    {
        private static readonly Value _defaultTime = Value.Create(180);
        private static readonly Value _defaultRetrigger = Value.Create(true);
        private readonly StaircaseLightElement _element;

        public StaircaseLightComputer(StaircaseLightElement element)
            : base(element)
        {
            _element = element;
        }

        public override void Compute()
        {
            var trigger = _element.Trigger.Value;

            // While the time runs, a new trigger counts only when retrigger is allowed, true by
            // default; with retrigger false, a second press is ignored and the light goes off
            // after the first time.
            if (trigger != null && trigger.IsNew && (!IsRunning || PointValue.Get(_element.Retrigger, _defaultRetrigger).As<bool>()))
            {
                // an on value (true, not zero) starts the time, an off value ends it
                if (trigger.As<double>() != 0)
                {
                    Start(PointValue.Get(_element.Time, _defaultTime).As<double>());
                }
                else
                {
                    Stop();
                }
                SetOut(_element.Out, trigger.Clone());
            }
            else if (IsDue)
            {
                Stop();
                SetOut(_element.Out, Value.GetDefault(PointValue.Get(_element.Trigger).DataType));
            }
            else
            {
                KeepOut(_element.Out);
            }
        }

        public override void Reset(bool withTriggerChanged)
        {
            base.Reset(withTriggerChanged);
            _element.Out.Value = null;
        }
    }
}
