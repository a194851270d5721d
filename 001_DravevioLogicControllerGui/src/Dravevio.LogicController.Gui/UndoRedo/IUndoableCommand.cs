/*
 * Contract of a command that can be checked, run, undone and redone, with its logger and undo
 * manager.
 */
namespace Dravevio.LogicController.Gui.UndoRedo
{
    public interface IUndoableCommand
    {
        ILogger Logger { get; set; }
        IUndoManager UndoManager { get; set; }

        ValidationResult CanExecute();
        void Execute();
        void Undo();
        void Redo();
    }
}
