/*
 * Marks a selection as cut and places it on the clipboard, holding the items in a
 * ClipboardElements snapshot that CopyElementCommand later reads. Execute first clears the cut
 * mark on any layout element that already has it, so only the newest cut set stays marked. This
 * class does not take part in undo.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.ValidationRules;
using Dravevio.LogicController.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace Dravevio.LogicController.Gui.Commands
{
   public class CutElementCommand
   {
      private readonly ClipboardElements _clipboardElements;
      private readonly Layout _layout;
      private readonly IClipBoard _clipboard;

      public CutElementCommand(Layout layout, Worksheet sourceWorksheet, IClipBoard clipboard, IEnumerable<IObject> items)
      {
         _layout = layout;
         _clipboard = clipboard;
         _clipboardElements = new ClipboardElements(sourceWorksheet, items);
      }

      public UndoRedo.ValidationResult CanExecute()
      {
         // Validates the clipboard elements against the predicate "not marked as cut".
         return new AnyPredicateElementValidator(
            _clipboardElements.Elements,
            element => !element.IsCut)
            .Validate();
      }

      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "remove?")]
      public void Execute()
      {
         if (_clipboardElements.Elements.Any())
         {
            // Only layout elements are cleared here, not links.
            _layout.Elements.Where(element => element.IsCut).Foreach(element => element.IsCut = false);
            // Every item is marked, links included, not only the elements.
            _clipboardElements.Items.Foreach(element => element.IsCut = true);

            _clipboard.Put(_clipboardElements);
         }
      }
   }

   public class ClipboardElements
   {
      private readonly Worksheet _sourceWorksheet;
      private readonly List<IObject> _items;

      public ClipboardElements(Worksheet sourceWorksheet, IEnumerable<IObject> items)
      {
         _sourceWorksheet = sourceWorksheet;
         // Copies the items so that later changes to the caller's sequence do not affect the
         // clipboard; Remove edits this copy.
         _items = items.ToList();
      }

      public List<IObject> Items
      {
         get { return _items; }
      }

      public List<IVisualElement> Elements
      {
         // Each get builds a new filtered list, so changes to the returned list do not reach the
         // items.
         get { return _items.OfType<IVisualElement>().ToList(); }
      }

      public List<IVisualLink> Links
      {
         get { return _items.OfType<IVisualLink>().ToList(); }
      }

      public Worksheet SourceWorksheet
      {
         get { return _sourceWorksheet; }
      }

      public void Remove(IObject item)
      {
         _items.Remove(item);
      }
   }
}
