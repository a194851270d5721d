/*
 * Base for messages, with helpers that run a command only if its can-execute check passes. A plain
 * ICommand is checked with a null parameter, an undoable one by the Success of its result.
 */
using System.Windows.Input;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Messaging
{
    public abstract class Message
    {
        public void RunCommand(ICommand command)
        {
            if (command.CanExecute(null))
                command.Execute(null);
        }

        public void RunCommand(IUndoableCommand command)
        {
            if (command.CanExecute().Success)
                command.Execute();
        }
    }
}
