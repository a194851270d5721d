using System.Windows;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Asks for a new composite function block made from the template at the given position on the current worksheet
    /// </summary>
    public class CreateCompositeElementMessage : Message
    {
        private readonly IElementTemplate _template;
        private readonly Point _position;

        public CreateCompositeElementMessage(IElementTemplate template, Point position)
        {
            _template = template;
            _position = position;
        }

        public void Create(Layout layout, Worksheet worksheet, ICommandCreator commandCreator, IMessageBus messageBus)
        {
            var command = commandCreator.Create<AddCompositeElementCommand, Layout, Worksheet, Point, IElementTemplate>(
                layout, worksheet, _position, _template);
            // Shares the element path: the command runs only if its validation succeeds. A failure
            // that carries a message becomes feedback, and any other failure sends nothing.
            CreateElementMessage.RunOrTell(command.CanExecute(), command.Execute, messageBus);
        }
    }
}
