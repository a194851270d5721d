/*
 * Turns a selection of visual elements into a stored composite function block template, as an
 * undoable command. The constructor uses the nested Collector to widen the selection: it adds
 * every link attached to a linked input or output of the selected runtime elements. The validators
 * state the rules the item set must meet. On execute, the items go into a temporary layout that
 * reuses the source layout's providers, along with their current datapoint types. That layout is
 * saved as gzip-compressed XML into a byte array and registered as a new template, which undo and
 * redo remove and re-add.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Persistence;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Commands
{
   public class CreateCompositeFunctionBlockCommand : UndoableCommand
   {
      /// <summary>
      /// Builds the object set for a template. It starts from the given elements and adds the links
      /// reachable from their connection points, keyed by Id so each object appears once.
      /// </summary>
      public class Collector
      {
         private readonly IObjectRepository _reposiotory;
         private readonly IEnumerable<IVisualElement> _elements;

         public Collector(IObjectRepository reposiotory, IEnumerable<IVisualElement> elements)
         {
            _reposiotory = reposiotory;
            _elements = elements;
         }

         public List<IObject> Collect()
         {
            // Seeds the set with the elements themselves. ToDictionary throws if two input
            // elements share an Id, so the elements must have distinct Ids.
            var collected = _elements.ToDictionary(
               element => element.Id,
               element => (IObject)element);

            _elements.Foreach(element => CollectLinks(element, collected));

            return collected.Values.ToList();
         }

         /// <summary>
         /// Adds an object only if its Id is new. A link joining two selected elements is reached
         /// from A's output and again from B's input, but it is stored only once.
         /// </summary>
         private void CollectThis(Dictionary<Id, IObject> collected, IObject @object)
         {
            if (!collected.ContainsKey(@object.Id))
            {
               collected.Add(@object.Id, @object);
            }
         }

         private void CollectLinks(IVisualElement element, Dictionary<Id, IObject> collected)
         {
            // Elements that are not RuntimeElement contribute no links, only themselves.
            var runtime = element as RuntimeElement;
            if (runtime != null)
            {
               // Links are gathered whether or not the element at the far end is part of the
               // selection; the collector does no filtering by the other end.
               runtime.Ins
                  .Where(@in => ((IVisualConnectionPoint)@in).IsLinked)
                  .Foreach(point =>
                  {
                     CollectThis(collected, _reposiotory.Lookup<IVisualLink>(point.LinkId));
                  });

               // An output can feed several links, so its LinkIds are flattened, unlike an input,
               // which carries a single LinkId.
               runtime.Outs
                  .Where(@in => ((IVisualConnectionPoint)@in).IsLinked)
                  .SelectMany(point => point.LinkIds)
                  .Foreach(id =>
                  {
                     CollectThis(collected, _reposiotory.Lookup<IVisualLink>(id));
                  });
            }
         }
      }

      private readonly MetaInformation _metaInfo;
      private readonly Gui.Layout _sourceLayout;
      private readonly List<IObject> _items;
      private readonly Dravevio.LogicController.Gui.CFB.CompositeFunctionBlocks _compositeFunctionBlocks;

      /// <summary>
      /// Set by DoExecute and kept, so undo and redo act on the same template instance instead of
      /// serialising again.
      /// </summary>
      private CompositeFunctionBlockTemplate _new;

      public CreateCompositeFunctionBlockCommand(
         MetaInformation metaInfo,
         IEnumerable<IObject> items,
         Gui.Layout sourceLayout,
         Gui.CFB.CompositeFunctionBlocks compositeFunctionBlocks)
      {
         _metaInfo = metaInfo;
         _sourceLayout = sourceLayout;
         // Collection runs once, here, so later changes to the selection do not alter what the
         // command packages.
         _items = new Collector(sourceLayout.Repository, items.OfType<IVisualElement>()).Collect();
         _compositeFunctionBlocks = compositeFunctionBlocks;
      }

      protected override Expression<Func<string>> DescriptionGetter
      {
         get { return () => CommandText.AddCompositeFunctionBlockTemplate; }
      }

      protected override IEnumerable<ICommandValidator> Validators
      {
         get
         {
            // Each validator pairs a predicate with the message shown when it is false; this one
            // requires at least one GuiOut element.
            yield return new TypedPredicateValidator(
               () => _items.Any(o => o is Gui.Elements.GuiOutElement), 
               () => new MessageValidationResult(ErrorText.AtLeastOneGuiOutRequiredInCompositeBlocks));
            yield return new TypedPredicateValidator(
               () => !_items.Any(o => o is Gui.Elements.InElement || o is Gui.Elements.OutElement), 
               () => new MessageValidationResult(ErrorText.KnxElementsNotAllowedInCompositeBlocks));
            yield return new TypedPredicateValidator(
               () => !_items.Any(o => o is Gui.Elements.InMarkerElement || o is Gui.Elements.OutMarkerElement),
               () => new MessageValidationResult(ErrorText.MarkerElementsNotAllowedInCompositeBlocks));
            yield return new TypedPredicateValidator(
               () => !_items.Any(o => o is Gui.Elements.WebInputElement || o is Gui.Elements.WebOutputElement),
               () => new MessageValidationResult(ErrorText.WebElementsNotAllowedInCompositeBlocks));
            // Fails when every runtime element is a GuiIn, a GuiOut or wraps an IComposite. For
            // example, a set of one GuiIn and one GuiOut fails, and adding an ordinary gate
            // passes. All is true on an empty sequence, so a set with no runtime elements also
            // fails.
            yield return new TypedPredicateValidator(
               () => !_items.OfType<IVisualRuntimeElement>().All(o => o is Gui.Elements.GuiInElement || o is Gui.Elements.GuiOutElement || o.Runtime is IComposite),
               () => new MessageValidationResult(ErrorText.AtLeastOneNormalElementRequired));
            // GuiIn short descriptions, long descriptions and indices are each checked for
            // duplicates separately. GuiOut elements are checked the same way further down, so a
            // GuiIn and a GuiOut may share an index.
            yield return new TypedPredicateValidator(
               () => !_items.OfType<Gui.Elements.GuiInElement>().AnyDuplicates(i => i.ShortDescription.Value),
               () => new MessageValidationResult(ErrorText.DuplicateGuiInShortDescriptions));
            yield return new TypedPredicateValidator(
               () => !_items.OfType<Gui.Elements.GuiInElement>().AnyDuplicates(i => i.LongDescription.Value),
               () => new MessageValidationResult(ErrorText.DuplicateGuiInLongDescriptions));
            yield return new TypedPredicateValidator(
               () => !_items.OfType<Gui.Elements.GuiInElement>().AnyDuplicates(i => i.Index.Value),
               () => new MessageValidationResult(ErrorText.DuplicateGuiInIndices));
            yield return new TypedPredicateValidator(
               () => !_items.OfType<Gui.Elements.GuiOutElement>().AnyDuplicates(i => i.ShortDescription.Value),
               () => new MessageValidationResult(ErrorText.DuplicateGuiOutShortDescriptions));
            yield return new TypedPredicateValidator(
               () => !_items.OfType<Gui.Elements.GuiOutElement>().AnyDuplicates(i => i.LongDescription.Value),
               () => new MessageValidationResult(ErrorText.DuplicateGuiOutLongDescriptions));
            yield return new TypedPredicateValidator(
               () => !_items.OfType<Gui.Elements.GuiOutElement>().AnyDuplicates(i => i.Index.Value),
               () => new MessageValidationResult(ErrorText.DuplicateGuiOutIndices));
            yield return new CompositeFunctionBlockLinkageValidator(_items);
         }
      }

      protected override IEnumerable<object> DescriptionFormatArgs
      {
         get
         {
            // Supplies the template title as the argument for the description text.
            yield return _metaInfo.Title;
         }
      }

      protected override void DoExecute()
      {
         UndoManager = null;

         // The temporary layout shares the source's com object, web com object and datapoint
         // providers inside a new context. Its DatapointTypeManager is therefore separate and must
         // be filled by CopyDatatypeInfos.
         var dummy = new Gui.Layout(
            "CFB",
            new Circuitry.Context(_sourceLayout.Context.ComObjectProvider, 
            _sourceLayout.Context.WebComObjectProvider,
            _sourceLayout.Context.DatapointProvider,
            null),
            false);
         // The collected objects themselves are added, not copies.
         _items.Foreach(o => dummy.Add(o));

         // Without this step, the saved template would lack the current datapoint types the points
         // have in the source layout.
         CopyDatatypeInfos(dummy.Context.DatapointTypeManager, _items.OfType<IVisualRuntimeElement>());

         var worksheet = new Worksheet(
            "CFB",
            _items.OfType<IVisualElement>(),
            _items.OfType<IVisualLink>());
         dummy.AddWorksheet(worksheet, -1);

         // The compressed XML lands in this memory stream, and its bytes become the template's
         // payload.
         var stream = new MemoryStream();
         var compressor = new GZipStream(stream, CompressionMode.Compress);
         Saver.Save(dummy, compressor, () => new XmlSaver());

         _new = new CompositeFunctionBlockTemplate(_metaInfo, false, false, stream.ToArray(), null);
         _compositeFunctionBlocks.Add(_new);
      }

      /// <summary>
      /// For each input and output point, reads the current type from the source layout's manager
      /// and writes it into the target manager, keyed by the point's runtime object.
      /// </summary>
      private void CopyDatatypeInfos(DatapointTypeManager datapointTypeManager, IEnumerable<IVisualRuntimeElement> elements)
      {
         elements.Foreach(
            element =>
               {
                  element.Ins.Foreach(point => datapointTypeManager.UpdateCurrentType(point.Runtime, _sourceLayout.Context.DatapointTypeManager.GetCurrentFor(point.Runtime)));
                  element.Outs.Foreach(point => datapointTypeManager.UpdateCurrentType(point.Runtime, _sourceLayout.Context.DatapointTypeManager.GetCurrentFor(point.Runtime)));
               });
      }

      protected override void DoUndo()
      {
         // Removes the instance DoExecute created, leaving it in _new for a later redo.
         _compositeFunctionBlocks.Remove(_new);
      }

      protected override void DoRedo()
      {
         _compositeFunctionBlocks.Add(_new);
      }
   }
}
