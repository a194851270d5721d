/*
 * An RS flip-flop with dominant reset: a set reset in gives false, otherwise the state stays true
 * once the set in was true. The state is persisted runtime data, and each out is new only when it
 * differs from before.
 */
using Dravevio.LogicController.Circuitry.Values;

namespace Dravevio.LogicController.Circuitry
{
    public class RsFlipFlopComputer : RuntimeDataComputer
    {
        public const string StateKey = "State";
        private readonly RsFlipFlopElement _element;
        private readonly ConnectionPointValueProvider _pointValue;
        private bool _state;

        public RsFlipFlopComputer(RsFlipFlopElement element)
        {
            _element = element;
            _pointValue = new ConnectionPointValueProvider(element);
            PersistHandler.Register(StateKey, (value, _) => _state = (bool)value, () => _state);
        }

        public override void Compute()
        {
            // Reset false and set true gives true; set false then keeps true; reset true gives
            // false even with set true.
            var state = !_pointValue.Get(_element.Reset).As<bool>() && (_state || _pointValue.Get(_element.Set).As<bool>());

            if (state != _state)
            {
                _state = state;
                PersistHandler.TrackChanged();
            }

            SetOut(_element.Out, Value.Create(_state));
            SetOut(_element.Inverted, Value.Create(!_state));
        }

        public override void Reset(bool withTriggerChanged)
        {
            PersistHandler.ResetValues(withTriggerChanged);
            _element.Out.Value = null;
            _element.Inverted.Value = null;
        }
    }
}
