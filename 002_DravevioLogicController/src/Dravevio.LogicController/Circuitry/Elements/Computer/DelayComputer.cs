/*
 * Passes the in's value to the out after a delay in seconds, 30 when the delay in has no value.
 * Each new in value starts the time again, so only the value present when the time runs out is
 * passed on.
 */
namespace Dravevio.LogicController.Circuitry
{
    public class DelayComputer : TimerComputer
    {
        private static readonly Value _defaultDelay = Value.Create(30);
        private readonly DelayElement _element;

        public DelayComputer(DelayElement element)
            : base(element)
        {
            _element = element;
        }

        public override void Compute()
        {
            if (_element.In.Value != null && _element.In.Value.IsNew)
            {
                Start(PointValue.Get(_element.Delay, _defaultDelay).As<double>());
            }

            if (IsDue)
            {
                Stop();
                SetOut(_element.Out, PointValue.Get(_element.In).Clone());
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
