/*
 * Appends a new empty worksheet to a layout as an undoable step; Redo re-inserts the same
 * worksheet instance that Undo removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Commands
{
  public class AddWorksheetCommand : UndoableCommand
  {
    private readonly Layout _layout;
    private Worksheet _newWorksheet;
    /// <summary>
    /// Captured at execution for the description; null before DoExecute.
    /// </summary>
    private String _worksheetName;

    public AddWorksheetCommand(Layout layout)
    {
      _layout = layout;
    }

    protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
    {
      get { return () => CommandText.AddWorksheet; }
    }

    protected override IEnumerable<ICommandValidator> Validators
    {
      get { return Enumerable.Empty<ICommandValidator>(); }
    }

    protected override IEnumerable<object> DescriptionFormatArgs
    {
      get { return new[] { _worksheetName }; }
    }

    protected override void DoExecute()
    {
      // Names.NewWorksheet receives the current worksheets to produce the name, and the sheet
      // starts with no elements or links.
      _newWorksheet = new Worksheet(Names.NewWorksheet(_layout.Worksheets), Enumerable.Empty<IVisualElement>(), Enumerable.Empty<IVisualLink>());
      _worksheetName = _newWorksheet.Name;

      // The same -1 argument is passed again by DoRedo.
      _layout.AddWorksheet(_newWorksheet, -1);
    }

    protected override void DoUndo()
    {
      _layout.RemoveWorksheet(_newWorksheet);
    }

    protected override void DoRedo()
    {
      _layout.AddWorksheet(_newWorksheet, -1);
    }
  }
}
