/*
 * Pastes clipboard elements into a target worksheet as an undoable command. Execution clones each
 * source element once through a shared source-to-clone dictionary, recreates only the links whose
 * two ends were both copied, adds the clones to the layout and worksheet as the new selection, and
 * shifts them to the target origin. It then copies markers, refreshes datapoint types and carries
 * over the values of hidden connection points. Undo removes the same clones, and redo re-adds them
 * without cloning again, so both rely on state built in DoExecute. The post-execution callback
 * runs after execute, undo and redo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.ValidationRules;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
   public class CopyElementCommand : UndoableCommand
   {
      private readonly ClipboardElements _clipboardElements;
      /// <summary>
      /// Holds every cloned element and new link in creation order; it is filled only in DoExecute
      /// and reused as-is by undo and redo.
      /// </summary>
      private readonly List<IObject> _newElements = new List<IObject>();
      private readonly Layout _layout;
      private readonly Worksheet _targetWorksheet;
      private readonly Point _targetOrigin;
      private readonly IDatatypeQueryProvider _datatypeProvider;
      private readonly IMarkerHistory _markerHistory;
      private readonly Action _postExecution;
      private readonly FollowLinkChainSubtypeValidator _subtypeValidator;
      
      /// <summary>
      /// Assigned only when DoExecute finds clipboard elements; DoUndo and DoRedo call it directly.
      /// </summary>
      private MarkerCopyHandler _markerCopyHandler;
      
      public CopyElementCommand(ClipboardElements clipboardElements, Layout layout, Worksheet targetWorksheet, Point targetOrigin, IDatatypeQueryProvider datatypeProvider, IMarkerHistory markerHistory, Action postExecution)
      {
         _clipboardElements = clipboardElements;
         _layout = layout;
         _targetWorksheet = targetWorksheet;
         _targetOrigin = targetOrigin;
         _datatypeProvider = datatypeProvider;
         _markerHistory = markerHistory;
         // A null callback becomes a no-op so the three later calls need no null check.
         _postExecution = postExecution ?? (() => { });

         _subtypeValidator = new FollowLinkChainSubtypeValidator(datatypeProvider);
      }
      
      protected override Expression<Func<string>> DescriptionGetter
      {
         // More than one element picks the plural text; one or zero picks the singular.
         get { return _clipboardElements.Elements.Count() > 1 ? (() => CommandText.CopyElements) : ((Expression<Func<string>>)(() => CommandText.CopyElement)); }
      }
      
      protected override IEnumerable<ICommandValidator> Validators
      {
         get
         {
            // The validator gets the clipboard elements and the predicate "not marked as cut".
            yield return new AnyElementValidator(_clipboardElements.Elements, element => !element.IsCut);
            yield return new NewComObjectElementsValidator(_layout, _clipboardElements.Elements);
            // The worksheet count check receives the runtime types of the clipboard elements.
            yield return new WorksheetCountValidator(_targetWorksheet, _clipboardElements.Elements.Select(e => e.GetType()).ToArray());
         }
      }

      protected override IEnumerable<object> DescriptionFormatArgs
      {
         // The plural text gets the count as its argument (three elements give {3}); otherwise it
         // gets the first element's name.
         get { return _clipboardElements.Elements.Count() > 1 ? new object[] {_clipboardElements.Elements.Count() } : new object[] { _clipboardElements.Elements.FirstName() }; }
      }
      
      protected override void DoExecute()
      {
         if (_clipboardElements.Elements.Any())
         {
            // Maps each clipboard source element to its clone, so an element that ends several
            // links, or is also copied on its own, is cloned only once.
            var createdElements = new Dictionary<IObject, IObject>();
            // Links go first so their end elements are cloned while the links are built; the
            // second pass clones only the elements not yet in the map.
            CreateElementsWithLinks(createdElements);
            CreateElementsWithoutLinks(createdElements);

            PopulateNewElements();
            MoveToPosition();

            _markerCopyHandler = new MarkerCopyHandler(createdElements, _markerHistory);
            _markerCopyHandler.Execute();
            
            UpdateDatapointTypes();
            ApplyValuesOfNonVisibleConnectionPoints(createdElements);

			_postExecution();
         }  
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      private void ApplyValuesOfNonVisibleConnectionPoints(Dictionary<IObject, IObject> createdElements)
      {
         // Pairs each source runtime element with its clone through the map.
         createdElements.Keys.OfType<IVisualRuntimeElement>().Foreach(source =>
         {
            var target = (IVisualRuntimeElement)createdElements[source];

            // Hidden inputs with a value have that value cloned into the clone's input at the same
            // index, which assumes the clone keeps the source's port order.
            source.Ins.For((index, i) => If.Has(!i.IsVisible && i.RuntimeIn.Value != null, () =>
               target.Runtime.Ins[index].Value = i.RuntimeIn.Value.Clone()));

            source.Outs.For((index, o) => If.Has(!o.IsVisible && o.RuntimeOut.Value != null, () =>
               target.Runtime.Outs[index].Value = o.RuntimeOut.Value.Clone()));
         });
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      private void UpdateDatapointTypes()
      {
         // Datapoint types are updated along the chains that start at the in points of the new
         // links, and then each new runtime element's chain is checked for subtypes.
         var inPointsForLinks = _newElements.OfType<IVisualLink>().Select(link => link.InPoint).ToArray();
         new UpdateDatapointTypesInChain(_datatypeProvider).UpdateFor(inPointsForLinks);

         _newElements.OfType<IVisualRuntimeElement>().Foreach(e => _subtypeValidator.ValidateChain(e));
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      private void MoveToPosition()
      {
         // The offset is computed before MoveTo changes the group's origin; a group at (40,60)
         // pasted at (100,100) gives (60,40). Link snap points are shifted by the same amount so
         // their bends follow the elements.
         var offset = _targetOrigin - _newElements.OfType<IVisualElement>().Origin();
         _newElements.OfType<IVisualElement>().MoveTo(_targetOrigin);

         _newElements.OfType<IVisualLink>().Foreach(l => l.OffsetSnapPoints(offset));
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      private void CreateElementsWithoutLinks(Dictionary<IObject, IObject> createdElements)
      {
         foreach (var element in _clipboardElements.Elements)
         {
            if (!createdElements.ContainsKey(element))
               CreateOrGetElement<IVisualElement>(createdElements, element);
         }
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      private void CreateElementsWithLinks(Dictionary<IObject, IObject> createdElements)
      {
         foreach (var link in AreBothSidesOfLinkSelected())
         {
            // Resolves each link end to the matching element in the clipboard list.
            var inElement = _clipboardElements.Elements.First(e => e == link.InPoint.Element);
            var outElement = _clipboardElements.Elements.First(e => e == link.OutPoint.Element);

            var newInElement = CreateOrGetElement<IVisualRuntimeElement>(createdElements, inElement);
            var newOutElement = CreateOrGetElement<IVisualRuntimeElement>(createdElements, outElement);

            // The new link joins the clones' in point and out point that have the same names as
            // the original's; First throws if a clone lacks a point with that name.
            var newLink = new VisualLink(
               newInElement.Ins.First(p => p.Name == link.InPoint.Name),
               newOutElement.Outs.First(p => p.Name == link.OutPoint.Name), link.Name, null);

            // Snap points and position are copied unchanged here; MoveToPosition shifts them
            // later.
            newLink.SetSnappies(link.SnapPoints.ToArray());
            newLink.Position = link.Position;

            _newElements.Add(newLink);
         }
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      private IEnumerable<IVisualLink> AreBothSidesOfLinkSelected()
      {
         // Keeps a link only when both of its end elements are in the clipboard, so links to
         // elements left out are dropped.
         return _clipboardElements.Links.Where(l => _clipboardElements.Elements.Contains(l.InPoint.Element) && _clipboardElements.Elements.Contains(l.OutPoint.Element));
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      private T CreateOrGetElement<T>(Dictionary<IObject, IObject> createdElements, IVisualElement source)
      {
         IObject newElement;
         if (!createdElements.TryGetValue(source, out newElement))
         {
            // The clone keeps the source's name and is recorded both in the ordered list and in
            // the map; the cast to T throws if the clone is not a T.
            newElement = source.Clone(() => source.Name);
            _newElements.Add(newElement);
            createdElements.Add(source, newElement);
         }

         return (T)newElement;
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      private void PopulateNewElements()
      {
         // Clears the existing selection so that only the pasted elements end up selected; pasted
         // links are added unselected.
         _layout.Elements.Where(element => element.IsSelected).Foreach(element => element.IsSelected = false);
         _layout.Links.Where(element => element.IsSelected).Foreach(element => element.IsSelected = false);

         _newElements.OfType<IVisualElement>().Foreach(element =>
         {
            _layout.AddElement(element);
            // External elements are tied to a new COM object on each add, and DoUndo unlinks them
            // again.
            element.DoForExternal(externalElement => externalElement.LinkToNewComObject());
            _targetWorksheet.Elements.Add(element);
            element.IsSelected = true;
         });

         _newElements.OfType<IVisualLink>().Foreach(link =>
         {
            _layout.AddLink(link);
            _targetWorksheet.Links.Add(link);
            link.IsSelected = false;
         });
      }

      protected override void DoUndo()
      {
         _newElements.OfType<IVisualElement>().Foreach(element =>
         {
            _layout.RemoveElement(element);
            element.DoForExternal(externalElement => externalElement.UnLinkFromComObject());
            _targetWorksheet.Elements.Remove(element);
         });

         _newElements.OfType<IVisualLink>().Foreach(link =>
         {
            _layout.RemoveLink(link);
            _targetWorksheet.Links.Remove(link);
         });

         _markerCopyHandler.Undo();
		 _postExecution();
      }

      protected override void DoRedo()
      {
         // Redo reuses the clones already moved by DoExecute, so it neither clones nor moves
         // again.
         PopulateNewElements();
         _markerCopyHandler.Redo();
         _postExecution();
      }
   }
}
