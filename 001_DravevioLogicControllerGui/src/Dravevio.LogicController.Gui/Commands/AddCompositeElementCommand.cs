/*
 * Places a composite element built from a template onto a layout and a worksheet as one undoable
 * step, then selects it. Validation first builds a throwaway element from the same template and
 * datapoint provider, so that construction failures become messages, and also checks a worksheet
 * count limit. DoExecute builds the element again. Undo and Redo then reuse that single instance
 * together with one nested selection command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ValidationRules;
using Dravevio.LogicController.Gui.ViewModel;
using Dravevio.LogicController.Persistence;

namespace Dravevio.LogicController.Gui.Commands
{
  public class AddCompositeElementCommand : UndoableCommand
  {
    private readonly Layout _layout;
    private readonly Worksheet _worksheet;
    private readonly Point _position;
    private readonly IElementTemplate _template;
    /// <summary>
    /// Null until DoExecute runs; Undo and Redo act on this same instance rather than building a
    /// new one.
    /// </summary>
    private CompositeElement _newElement;
    /// <summary>
    /// Created only in DoExecute and afterwards only undone or redone, so DoUndo and DoRedo need a
    /// prior execution.
    /// </summary>
    private SelectItemCommand _selectCommand;

    public AddCompositeElementCommand(Layout layout, Worksheet worksheet, Point position, IElementTemplate template)
    {
      _layout = layout;
      _worksheet = worksheet;
      _position = position;
      _template = template;
    }

    protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
    {
      get { return () => CommandText.AddElement; }
    }

    protected override IEnumerable<ICommandValidator> Validators
    {
      get
      {
        yield return new CanCreateValidator(_template, _layout.Context.DatapointProvider);
        yield return new WorksheetCountValidator(_worksheet, typeof (CompositeElement));
      }
    }

    protected override IEnumerable<object> DescriptionFormatArgs
    {
      // Holds null before execution, since the element only exists after DoExecute.
      get { return new[] {_newElement}; }
    }

    protected override void DoExecute()
    {
      _newElement = CompositeElement.FromTemplate(_template, _layout.Context.DatapointProvider);
      // The element is bound to the layout repository before it is positioned or added anywhere.
      _newElement.Bind(_layout.Repository);
      _newElement.Position = _position;

      _layout.AddElement(_newElement);
      _worksheet.Elements.Add(_newElement);

      _selectCommand = new SelectItemCommand(_layout, _newElement) {Logger = Logger};
      // The CanExecute result is not checked; Execute runs regardless.
      _selectCommand.CanExecute();
      _selectCommand.Execute();
    }

    protected override void DoUndo()
    {
      // Steps run in reverse of DoExecute: selection first, then worksheet, then layout.
      _selectCommand.Undo();
      _worksheet.Elements.Remove(_newElement);
      _layout.RemoveElement(_newElement);
    }

    protected override void DoRedo()
    {
      // Resets IsCut before the element goes back onto the worksheet and layout.
      _newElement.IsCut = false;
      _worksheet.Elements.Add(_newElement);
      _layout.AddElement(_newElement);

      _selectCommand.Redo();
    }

    private class CanCreateValidator : ICommandValidator
    {
      private readonly IElementTemplate _template;
      private readonly IDatapointProvider _datapointProvider;

      public CanCreateValidator(IElementTemplate template, IDatapointProvider datapointProvider)
      {
        _template = template;
        _datapointProvider = datapointProvider;
      }


      public ValidationResult Validate()
      {
        // The element built here is discarded; only whether construction throws matters. An
        // InvalidLayoutDataException yields its localized message, an InvalidDataException is
        // wrapped by MakeGeneric to get one, and any other exception fails without a message.
        try
        {
          CompositeElement.FromTemplate(_template, _datapointProvider);
          return new ValidationResult(true);
        }
        catch (InvalidLayoutDataException ex)
        {
          return new MessageValidationResult(ex.LocalizedMessage());
        }
        catch (InvalidDataException ex)
        {
          return new MessageValidationResult(InvalidLayoutDataException.MakeGeneric(ex).LocalizedMessage());
        }
        catch (Exception)
        {
          return new ValidationResult(false);
        }
      }
    }
  }
}
