/*
 * Keeps the undo and redo histories as two observable lists whose index 0 is the newest command.
 * Add, Undo and Redo move commands between the lists, then announce both lists and set IsModified;
 * Reset clears both and sets it back to false.
 */
using System.Collections.ObjectModel;

namespace Dravevio.LogicController.Gui.UndoRedo
{
    /// <summary>
    /// Keeps the executed commands (the latest first) so that they can be undone and redone; at most depth of them
    /// </summary>
    public class UndoManager : NotificationObject, IUndoManager
    {
        private readonly ILogger _logger;
        private readonly int _depth;
        private readonly ObservableCollection<IUndoableCommand> _undoCommands = new ObservableCollection<IUndoableCommand>();
        private readonly ObservableCollection<IUndoableCommand> _redoCommands = new ObservableCollection<IUndoableCommand>();
        private bool _isModified;

        public UndoManager(ILogger logger, int depth)
        {
            _logger = logger;
            _depth = depth;
        }

        public ObservableCollection<IUndoableCommand> UndoCommands
        {
            get { return _undoCommands; }
        }

        public ObservableCollection<IUndoableCommand> RedoCommands
        {
            get { return _redoCommands; }
        }

        public bool IsModified
        {
            get { return _isModified; }
            set { Set(_isModified, value, isModified => _isModified = isModified); }
        }

        public void Add(IUndoableCommand command)
        {
            _undoCommands.Insert(0, command);
            // Trims from the oldest end: with depth 3, a fourth command drops the first one, and a
            // depth of 0 or less drops the new command at once. Each removed command is logged.
            while (_undoCommands.Count > _depth)
            {
                _logger.Info("Undo history holds {0} commands: the oldest can no longer be undone", _depth);
                _undoCommands.RemoveAt(_undoCommands.Count - 1);
            }
            // A new command ends the redo branch: what was undone before can no longer be redone.
            _redoCommands.Clear();
            Changed();
        }

        public void Undo()
        {
            // Needs at least one undo command; on an empty list the index throws.
            var command = _undoCommands[0];
            _undoCommands.RemoveAt(0);
            command.Undo();
            _redoCommands.Insert(0, command);
            Changed();
        }

        public void Redo()
        {
            var command = _redoCommands[0];
            _redoCommands.RemoveAt(0);
            command.Redo();
            _undoCommands.Insert(0, command);
            Changed();
        }

        public void UndoTo(IUndoableCommand command)
        {
            // Undoes the newest command until the given one is undone too: with undo list [C, B,
            // A], UndoTo(B) undoes C then B and leaves A. A command not in the list undoes
            // nothing.
            while (_undoCommands.Contains(command))
            {
                Undo();
            }
        }

        public void RedoTo(IUndoableCommand command)
        {
            while (_redoCommands.Contains(command))
            {
                Redo();
            }
        }

        public void Reset()
        {
            _undoCommands.Clear();
            _redoCommands.Clear();
            OnPropertyChanged("UndoCommands");
            OnPropertyChanged("RedoCommands");
            IsModified = false;
        }

        private void Changed()
        {
            OnPropertyChanged("UndoCommands");
            OnPropertyChanged("RedoCommands");
            IsModified = true;
        }
    }
}
