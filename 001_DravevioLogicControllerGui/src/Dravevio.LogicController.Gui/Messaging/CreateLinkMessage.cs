using System;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Asks for a link between an out point and an in point (in either order) on the current worksheet
    /// </summary>
    public class CreateLinkMessage : Message
    {
        private readonly IVisualConnectionPoint _source;
        private readonly IVisualConnectionPoint _target;

        public CreateLinkMessage(IVisualConnectionPoint source, IVisualConnectionPoint target)
        {
            _source = source;
            _target = target;
        }

        public void Create(Layout layout, Worksheet worksheet, ICommandCreator commandCreator, IDatatypeQueryProvider datatypeProvider)
        {
            // Source and target are passed as received, with no ordering step here. The final
            // Func<string> argument is passed as null.
            RunCommand(commandCreator.Create<AddLinkCommand, Layout, Worksheet, IVisualConnectionPoint, IVisualConnectionPoint, IDatatypeQueryProvider, Func<string>>(
                layout, worksheet, _source, _target, datatypeProvider, null));
        }
    }
}
