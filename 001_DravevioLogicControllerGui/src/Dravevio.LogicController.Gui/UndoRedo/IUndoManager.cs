/*
 * Contract of an undo history: observable undo and redo lists, a modified flag, adding a command,
 * undoing or redoing one step or up to a given command, and clearing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Dravevio.LogicController.Gui.UndoRedo
{
    public interface IUndoManager : INotifyPropertyChanged
    {
        ObservableCollection<IUndoableCommand> UndoCommands { get; }
        ObservableCollection<IUndoableCommand> RedoCommands { get; }
        bool IsModified { get; set; }

        void Add(IUndoableCommand command);
        void Undo();
        void Redo();
        void UndoTo(IUndoableCommand command);
        void RedoTo(IUndoableCommand command);
        void Reset();
    }
}
