/*
 * Bus message that holds one connection point; when a handler calls DoIt, the point's IsInverted
 * flag is flipped through ChangeProperty.Do with the given command creator, passing the current
 * and negated values.
 */
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class InvertConnectionPointMessage : Message
    {
        private readonly IVisualConnectionPoint _point;

        public InvertConnectionPointMessage(IVisualConnectionPoint point)
        {
            _point = point;
        }

        public void DoIt(ICommandCreator commandCreator)
        {
            ChangeProperty.Do(commandCreator, _point.IsInverted, !_point.IsInverted, (oldValue, newValue) => _point.IsInverted = newValue);
        }
    }
}
