/*
 * Changes the datapoint subtype of an external element as an undoable step and then propagates the
 * change. Types are re-derived along the chain starting at the element's connection point, and
 * subtypes are re-validated from the element. A null subtype passes validation, and the
 * description then shows the datapoint type's name in its place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.ValidationRules;
using Dravevio.LogicController.Persistence;
using Knx.Ets.Common.Types;

namespace Dravevio.LogicController.Gui.Commands
{
  public class ChangeDatapointSubtypeCommand : UndoableCommand
  {
    private readonly IVisualExternalElement _element;
    private readonly IDatatypeQueryProvider _queryProvider;
    private readonly IDatapointSubtype _subtype;
    /// <summary>
    /// Read in DoExecute, so DoUndo restores whatever subtype was set at that moment.
    /// </summary>
    private IDatapointSubtype _oldSubtype;
    private readonly UpdateDatapointTypesInChain _updateDatatypesTypes;

    public ChangeDatapointSubtypeCommand(IVisualRuntimeElement element, IDatatypeQueryProvider queryProvider, IDatapointSubtype subtype)
    {
      // A direct cast, so an element not implementing IVisualExternalElement throws here; a null
      // element stays null and is caught by the first validator.
      _element = (IVisualExternalElement) element;
      _queryProvider = queryProvider;
      _subtype = subtype;
      _updateDatatypesTypes = new UpdateDatapointTypesInChain(queryProvider);
    }

    protected override Expression<Func<string>> DescriptionGetter
    {
      get { return () => CommandText.ChangeDatapointSubType; }
    }

    protected override IEnumerable<ICommandValidator> Validators
    {
      get
      {
        return new[]
               {
                 new PredicateValidator(() => _element != null && _element.DatapointType != null),
                 new PredicateValidator(() => _subtype == null || _element.DatapointType.Subtypes.Contains(_subtype))
               };
      }
    }

    protected override IEnumerable<object> DescriptionFormatArgs
    {
      get { return BuildDescriptionArgs(); }
    }

    private IEnumerable<object> BuildDescriptionArgs()
    {
      yield return _element.Name;
      // Before execution _oldSubtype is null, so this shows the datapoint type's name.
      yield return _oldSubtype == null ? _element.DatapointType.Name : _oldSubtype.Name;
      yield return _subtype == null ? _element.DatapointType.Name : _subtype.Name;
    }

    protected override void DoExecute()
    {
      _oldSubtype = _element.DatapointSubtype;
      _element.DatapointSubtype = _subtype;
      _updateDatatypesTypes.UpdateFor(new[]{_element.ConnectionPoint});
      ValidateChains();
    }

    private void ValidateChains()
    {
      new FollowLinkChainSubtypeValidator(_queryProvider).ValidateChain((IVisualRuntimeElement)_element);
    }

    protected override void DoUndo()
    {
       _element.DatapointSubtype = _oldSubtype;
      _updateDatatypesTypes.UpdateFor(new[]{_element.ConnectionPoint});
       ValidateChains();
    }

    protected override void DoRedo()
    {
      _element.DatapointSubtype = _subtype;
      _updateDatatypesTypes.UpdateFor(new[]{_element.ConnectionPoint});
      ValidateChains();
    }
  }
}
