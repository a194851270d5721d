/*
 * Connects two connection points with a new link as an undoable step, whichever of them the user
 * started from. The In and Out properties sort the endpoints by kind. After each add or removal,
 * datapoint types are re-derived along the connected chain and subtypes are re-checked from the
 * affected element. The text arguments for the command description are captured once, in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ValidationRules;

namespace Dravevio.LogicController.Gui.Commands
{
  public class AddLinkCommand : UndoableCommand
  {
    private readonly Layout _layout;
    private readonly Worksheet _worksheet;
    private readonly IVisualConnectionPoint _source;
    private readonly IVisualConnectionPoint _target;
    private readonly IDatatypeQueryProvider _datatypeProvider;
    private readonly Func<string> _nameProvider;
    /// <summary>
    /// Out point name, its element's name, In point name, its element's name, looked up through the
    /// repository at construction; an entry is null when that side has no matching point.
    /// </summary>
    private readonly List<Object> _descriptionFormatArgs;
    private IVisualLink _newLink;
    private readonly FollowLinkChainSubtypeValidator _subtypeValidator;

    public AddLinkCommand(Layout layout, Worksheet worksheet, IVisualConnectionPoint source, IVisualConnectionPoint target, IDatatypeQueryProvider datatypeProvider, Func <string> nameProvider = null)
    {
      _layout = layout;
      _worksheet = worksheet;
      _source = source;
      _target = target;
      _datatypeProvider = datatypeProvider;
      // Without a provider the new link gets a null name.
      _nameProvider = nameProvider ?? (() => null);
      _subtypeValidator = new FollowLinkChainSubtypeValidator(datatypeProvider);
      _descriptionFormatArgs = new List<object>(new[] {Out != null ? Out.Name : null,
                                                       Out != null ? layout.Repository.Lookup<IVisualRuntimeElement>(Out.ElementId).Name : null,
                                                       In != null ? In.Name : null,
                                                       In != null ? layout.Repository.Lookup<IVisualRuntimeElement>(In.ElementId).Name : null,}
          );
    }

    protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
    {
      get { return () => CommandText.AddLink; }
    }

    protected override IEnumerable<ICommandValidator> Validators
    {
      get
      {
        yield return new StandardLinkValidator(_source, _target, _datatypeProvider);
        yield return new OnlyUsefulLinksAllowedValidator(_source, _target);
      }
    }

    private IVisualInPoint In
    {
      // Picks whichever endpoint is an in point, preferring the source; null when neither is.
      get { return (_source is IVisualInPoint ? _source : _target is IVisualInPoint ? _target : null) as IVisualInPoint; }
    }

    private IVisualOutPoint Out
    {
      get { return (_source is IVisualOutPoint ? _source : _target is IVisualOutPoint ? _target : null) as IVisualOutPoint; }
    }

    protected override IEnumerable<object> DescriptionFormatArgs
    {
      get { return _descriptionFormatArgs; }
    }

    protected override void DoExecute()
    {
      _newLink = new VisualLink(In, Out) {Name = _nameProvider()};
      _layout.AddLink(_newLink);
      _worksheet.Links.Add(_newLink);
      new UpdateDatapointTypesInChain(_datatypeProvider).UpdateFor(new[]{In});
      // Chain validation runs after the type update, starting from the in point's element.
      _subtypeValidator.ValidateChain(In.Element);
    }

    /// <summary>
    /// Null until DoExecute has run.
    /// </summary>
    public IVisualLink NewLink
    {
      get { return _newLink; }
    }

    protected override void DoUndo()
    {
      _worksheet.Links.Remove(_newLink);
      _layout.RemoveLink(_newLink);
      // Once the link is gone the two sides may no longer be joined, so both endpoints are updated
      // and each element's chain is validated separately.
      new UpdateDatapointTypesInChain(_datatypeProvider).UpdateFor(new IVisualConnectionPoint[] {In, Out});
      _subtypeValidator.ValidateChain(In.Element);
      _subtypeValidator.ValidateChain(Out.Element);
    }

    protected override void DoRedo()
    {
      // ReAddLink puts back the same link object rather than AddLink.
      _layout.ReAddLink(_newLink);
      _worksheet.Links.Add(_newLink);
      new UpdateDatapointTypesInChain(_datatypeProvider).UpdateFor(new[]{In});
      _subtypeValidator.ValidateChain(In.Element);
    }
  }
}
