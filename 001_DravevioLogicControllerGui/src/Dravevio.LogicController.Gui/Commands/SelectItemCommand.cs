/*
 * Replaces the current selection with a given set of items as an undoable command. Items already
 * selected are dropped from the set when the command is constructed. DoExecute records every
 * selected element and link, clears their selection, and then selects the new items. Undo and Redo
 * switch between those two recorded sets without reading the layout again. DoExecute must
 * therefore run before Undo or Redo, because it is the only place _selectedBefore is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Commands
{
    public class SelectItemCommand : UndoableCommand
    {
        private readonly Layout _layout;
        private readonly List<IObject> _elements;
        private List<IObject> _selectedBefore;

        public SelectItemCommand(Layout layout, IObject element)
            : this(layout, new[] {element})
        {
        }

        public SelectItemCommand(Layout layout, IEnumerable<IObject> elements)
        {
            _layout = layout;
            // Because items that are already selected are removed here, none of them can also be
            // in _selectedBefore, so Undo never deselects an item that had been selected before.
            _elements = elements.Where(element => !element.IsSelected).ToList();
        }

        protected override Expression<Func<string>> DescriptionGetter
        {
            get
            {
                return ReportMultiple
                           ? () => CommandText.SelectElements
                           : (Expression<Func<string>>) (() => CommandText.SelectElement);
            }
        }

        protected override System.Collections.Generic.IEnumerable<ICommandValidator> Validators
        {
            get { return Enumerable.Empty<ICommandValidator>(); }
        }

        /// <summary>
        /// When the list is empty, has more than one item, or its single entry is null, the plural
        /// text is used with the count as its argument, for example 0 for an empty list. Only one
        /// non-null item is reported by name.
        /// </summary>
        private bool ReportMultiple
        {
            get
            {
                return !_elements.Any() || _elements.Count() > 1 || (_elements.First() == null);
            }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get { return new object[] {ReportMultiple ? (object)_elements.Count() : _elements.First().Name}; }
        }

        protected override void DoExecute()
        {
            // The set of previously selected items covers both IObject elements and links.
            _selectedBefore = _layout.Elements.OfType<IObject>().Where(element => element.IsSelected)
                .Concat(_layout.Links.Where(l => l.IsSelected))
                .ToList();

            _selectedBefore.ForEach(item => item.IsSelected = false);
            _elements.ForEach(element => element.IsSelected = true);
        }

        protected override void DoUndo()
        {
            _selectedBefore.ForEach(item => item.IsSelected = true);
            _elements.ForEach(item => item.IsSelected = false);
        }

        protected override void DoRedo()
        {
            _selectedBefore.ForEach(item => item.IsSelected = false);
            _elements.ForEach(item => item.IsSelected = true);
        }
    }
}
