/*
 * An undoable deletion of a whole worksheet together with its contents. The constructor bundles
 * all elements and links into one nested DeleteCommand, created only when the worksheet is not
 * empty. Execute runs that command first and then removes the worksheet. Undo reverses the order,
 * putting the worksheet back at its old index before restoring the contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Commands
{
    public class DeleteWorksheetCommand : UndoableCommand
    {
        private readonly Layout _layout;
        private readonly Worksheet _toBeDeleted;
        private readonly string _worksheetName;
        private readonly DeleteCommand _deleteCommand;
        private int _collectionPosition;

        public DeleteWorksheetCommand(Layout layout, Worksheet toBeDeleted, IMarkerHistory markerHistory, IDatatypeQueryProvider datatypeProvider)
        {
            _layout = layout;
            _toBeDeleted = toBeDeleted;
            // The name is captured at construction, so the description argument stays fixed.
            _worksheetName = toBeDeleted.Name;
            var all = _toBeDeleted.Elements.Cast<IObject>().Concat(_toBeDeleted.Links).ToList();

            if (all.Any())
            {
                _deleteCommand = new DeleteCommand(all, layout, toBeDeleted, markerHistory, datatypeProvider);
            }
        }

        protected override Expression<Func<string>> DescriptionGetter
        {
            get { return () => CommandText.DeleteWorksheet; }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get
            {
                yield return new DeleteWorksheetCommandValidator(_layout);
                // Deletion is allowed only if another worksheet remains and, when there are
                // contents, the nested delete can run.
                yield return new PredicateValidator(() => _deleteCommand == null || _deleteCommand.CanExecute().Success);
            }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get { yield return _worksheetName; }
        }

        protected override void DoExecute()
        {
            // The index is recorded before removal so that undo can reinsert the worksheet at the
            // same position. For example, the third of four worksheets goes back at index 2. Redo
            // does not refresh this index.
            _collectionPosition = _layout.Worksheets.ToList().IndexOf(_toBeDeleted);
            If.NotNull(_deleteCommand, () => _deleteCommand.Execute());
            _layout.RemoveWorksheet(_toBeDeleted);
        }

        protected override void DoUndo()
        {
            _layout.AddWorksheet(_toBeDeleted, _collectionPosition);
            If.NotNull(_deleteCommand, () => _deleteCommand.Undo());
        }

        protected override void DoRedo()
        {
            If.NotNull(_deleteCommand, () => _deleteCommand.Redo());
            _layout.RemoveWorksheet(_toBeDeleted);
        }
    }

    public class DeleteWorksheetCommandValidator : ICommandValidator
    {
        private readonly Layout _layout;

        public DeleteWorksheetCommandValidator(Layout layout)
        {
            _layout = layout;
        }

        public ValidationResult Validate()
        {
            // Count() > 1 means the last remaining worksheet can never be deleted.
            return new ValidationResult(_layout.Worksheets.Count() > 1);
        }
    }
}
