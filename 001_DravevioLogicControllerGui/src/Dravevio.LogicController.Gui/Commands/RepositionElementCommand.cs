/*
 * Moves a group of layout elements from one origin to another as an undoable command and restores
 * the old origin on undo. All the links attached to runtime elements in the group are gathered
 * once, when the command is constructed. After each move, their snap points are reset so the link
 * routing follows the moved elements. Execute and Redo move to the target origin, and Undo moves
 * back to the source origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.ValidationRules;
using EnumerableExtensions = Dravevio.LogicController.Gui.Extensions.EnumerableExtensions;

namespace Dravevio.LogicController.Gui.Commands
{
    public class RepositionElementCommand : UndoableCommand
    {
        readonly List<IVisualElement> _elements;
        readonly List<IVisualLink> _links;
        private readonly Point _sourceOrigin;
        private readonly Point _targetOrigin;

        public RepositionElementCommand(
            IEnumerable<IVisualElement> elements,
            Point sourceOrigin, 
            Point targetOrigin,
            Func<Circuitry.Id, IVisualLink> getLink)
        {
            _elements = elements.ToList();
            _sourceOrigin = sourceOrigin;
            _targetOrigin = targetOrigin;

            // Only runtime elements have connection points. Other elements in the group are moved
            // but add no links.
            var elementsWithPoints = _elements.OfType<IVisualRuntimeElement>().ToList();

            // An in point carries one LinkId and is included only when it is linked. An out point
            // can carry several LinkIds, and each one is resolved. A link between two moved
            // elements is reached from both of its ends, so it can appear twice in the list. The
            // list is fixed here, so links created after construction are not reset.
            _links = elementsWithPoints
                .SelectMany(element =>
                                element.Ins
                                    .Where(point => point.IsLinked)
                                    .Select(point => getLink(point.LinkId)))
                .Concat(
                elementsWithPoints
                    .SelectMany(element =>
                                element.Outs.SelectMany(point =>
                                                        point.LinkIds
                                                            .Select(getLink))))
                .ToList();
        }

        protected override System.Linq.Expressions.Expression<Func<string>> DescriptionGetter
        {
            get
            {
                // The plural text is used for more than one element, and DescriptionFormatArgs
                // then supplies the count. Otherwise it supplies the first element's name.
                return
                    _elements.Count > 1 
                        ? () => CommandText.MoveElements
                        : (System.Linq.Expressions.Expression<Func<string>>) (() => CommandText.MoveElement);
            }
        }

        protected override System.Collections.Generic.IEnumerable<ICommandValidator> Validators
        {
            get
            {
                return new[] { new AnyElementValidator(_elements, null) };
            }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get
            {
                return _elements.Count > 1 
                    ? new object[] {_elements.Count} 
                    : new object[] {_elements.FirstName()} ;
            }
        }

        protected override void DoExecute()
        {
            MoveToPosition(_sourceOrigin, _targetOrigin);
        }

        protected override void DoUndo()
        {
            MoveToPosition(_targetOrigin, _sourceOrigin);
        }

        protected override void DoRedo()
        {
            MoveToPosition(_sourceOrigin,_targetOrigin);
        }

        /// <summary>
        /// Elements are placed first, and links are reset afterwards so they pick up the new
        /// element positions. Only targetOrigin is passed to MoveTo.
        /// </summary>
        private void MoveToPosition(Point sourceOrigin, Point targetOrigin)
        {
            _elements.MoveTo(targetOrigin);
            _links.Foreach(l => l.ResetSnapPoints());
        }
    }
}
