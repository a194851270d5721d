/*
 * Adds an element of a type chosen at runtime to a layout and worksheet as an undoable step,
 * selects it and records it in a marker history. The element is made by reflection, calling the
 * type's public static method named Create with the layout and a datatype. External elements are
 * linked to a new COM object when added and unlinked on undo. Undo and Redo reuse the instance and
 * the selection command made in DoExecute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.ValidationRules;

namespace Dravevio.LogicController.Gui.Commands
{
  public class AddElementCommand : UndoableCommand
  {
    private readonly Layout _layout;
    private readonly Worksheet _worksheet;
    private readonly Point _position;
    private readonly Type _type;
    private readonly IMarkerHistory _markerHistory;
    /// <summary>
    /// First throws if the type has no public static Create, so a missing factory surfaces when
    /// DoExecute runs, not in the constructor; layout and datatype are captured from the
    /// constructor arguments.
    /// </summary>
    private readonly Func<IVisualElement> _creator;
    private IVisualElement _newElement;
    private SelectItemCommand _selectCommand;

    public AddElementCommand(Layout layout, Worksheet worksheet, Point position, Type type, Datatype datatype, IMarkerHistory markerHistory)
    {
      _layout = layout;
      _worksheet = worksheet;
      _position = MakeValidPosition(position);
      _type = type;
      _markerHistory = markerHistory;
      _creator = () => (IVisualElement)_type.GetMethods(BindingFlags.Static | BindingFlags.Public).First(mi => mi.Name == "Create").Invoke(null, new object[] { layout, datatype });
    }

    /// <summary>
    /// Clamps each axis to a minimum, X to at least Raster.Padding and Y to at least Raster.Size; a
    /// point already beyond both is returned unchanged.
    /// </summary>
    private Point MakeValidPosition(Point position)
    {
      return new Point(Math.Max(Raster.Padding, position.X), Math.Max(Raster.Size, position.Y));
    }

    protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
    {
      get { return () => CommandText.AddElement; }
    }

    protected override IEnumerable<ICommandValidator> Validators
    {
      get
      {
        return new ICommandValidator[]
               {
                 new NewComObjectElementsValidator(_layout, _type),
                 new WorksheetCountValidator(_worksheet, _type)
               };
      }
    }

    protected override IEnumerable<object> DescriptionFormatArgs
    {
      get { return new[] {_newElement}; }
    }

    protected override void DoExecute()
    {
      _newElement = _creator();
      _newElement.Position = _position;

      _layout.AddElement(_newElement);
      // Runs after AddElement, so linking happens once the element is already in the layout.
      _newElement.DoForExternal(element => element.LinkToNewComObject());
      _worksheet.Elements.Add(_newElement);
      _markerHistory.Touch(_newElement);

      _selectCommand = new SelectItemCommand(_layout, _newElement) {Logger = Logger};
      _selectCommand.CanExecute();
      _selectCommand.Execute();
    }

    protected override void DoUndo()
    {
      // Reverses DoExecute: deselect, unlink, remove from worksheet and layout, then drop the
      // marker.
      _selectCommand.Undo();
      _newElement.DoForExternal(element => element.UnLinkFromComObject());
      _worksheet.Elements.Remove(_newElement);
      _layout.RemoveElement(_newElement);
      _markerHistory.RemoveMarker(_newElement);
    }

    protected override void DoRedo()
    {
      _newElement.IsCut = false;
      _worksheet.Elements.Add(_newElement);
      _layout.AddElement(_newElement);
      _newElement.DoForExternal(element => element.LinkToNewComObject());

      _selectCommand.Redo();
      _markerHistory.Touch(_newElement);
    }
  }
}
