/*
 * Runs a delete as a series of child commands followed by its own removal of elements. DoExecute
 * takes the visual elements among the items, runs an UnlinkMarkerCommand for each in/out marker
 * pair and a DeleteLinkCommand for each link, recording every child, then removes the elements
 * from worksheet, layout and marker history. Undo re-adds the elements before undoing the
 * children; redo replays the children and removes the elements again. Execute must come first, as
 * it fills the element list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    /// <summary>
    /// Deletes elements and links of a worksheet: first the marker pairings and the links of the elements,
    /// then the elements, which give their com objects back; undo restores all of it with the same com objects
    /// </summary>
    public class DeleteCommand : UndoableCommand
    {
        private readonly List<IObject> _items;
        private readonly Layout _layout;
        private readonly Worksheet _worksheet;
        private readonly IMarkerHistory _markerHistory;
        private readonly IDatatypeQueryProvider _datatypeProvider;
        /// <summary>
        /// Every child command, unlink-marker and delete-link alike, in the order it ran; undo
        /// walks it backwards.
        /// </summary>
        private readonly List<IUndoableCommand> _unlinkCommands = new List<IUndoableCommand>();
        /// <summary>
        /// Restore info of each external runtime, taken before it lets go of its com object so undo
        /// can bind it to the same one.
        /// </summary>
        private readonly Dictionary<IExternalElement, ComObjectInitInfo> _comObjects = new Dictionary<IExternalElement, ComObjectInitInfo>();
        /// <summary>
        /// Filled by DoExecute and reused unchanged by undo and redo.
        /// </summary>
        private List<IVisualElement> _elements;

        public DeleteCommand(IEnumerable<IObject> items, Layout layout, Worksheet worksheet, IMarkerHistory markerHistory, IDatatypeQueryProvider datatypeProvider)
        {
            _items = items.ToList();
            _layout = layout;
            _worksheet = worksheet;
            _markerHistory = markerHistory;
            _datatypeProvider = datatypeProvider;
        }

        protected override Expression<Func<string>> DescriptionGetter
        {
            get { return () => CommandText.Delete; }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get { yield return new PredicateValidator(() => _items.Any()); }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            // The item count fills the description text, e.g. deleting 3 items formats it with 3.
            get { yield return _items.Count; }
        }

        protected override void DoExecute()
        {
            _elements = _items.OfType<IVisualElement>().ToList();

            _elements.OfType<InMarkerElement>().Where(marker => marker.OutMarkerElement != null)
                .Select(marker => Tuple.Create(marker, marker.OutMarkerElement))
                .Concat(_elements.OfType<OutMarkerElement>().SelectMany(marker => marker.InMarkerElements.Select(inMarker => Tuple.Create(inMarker, marker))))
                .Distinct().ToList()
                .ForEach(pair => Run(new UnlinkMarkerCommand(pair.Item1, pair.Item2, _datatypeProvider)));

            var linkIds = _elements.OfType<IVisualRuntimeElement>()
                .SelectMany(element => element.Ins.Where(point => point.IsLinked).Select(point => point.LinkId)
                                              .Concat(element.Outs.SelectMany(point => point.LinkIds)));
            // A link between two deleted elements is reached from both ends, and a selected link
            // may also be reached from an element; Distinct leaves one delete per link.
            _items.OfType<IVisualLink>()
                .Concat(linkIds.Select(id => _layout.Repository.Lookup<IVisualLink>(id)))
                .Distinct().ToList()
                .ForEach(link => Run(new DeleteLinkCommand(_layout, _worksheet, link, _datatypeProvider)));

            RemoveElements();
        }

        private void Run(UndoableCommand command)
        {
            command.Logger = Logger;
            command.CanExecute();
            command.Execute();
            _unlinkCommands.Add(command);
        }

        private void RemoveElements()
        {
            _elements.ForEach(element =>
            {
                var external = ExternalRuntimeOf(element);
                if (external != null)
                {
                    _comObjects[external] = external.GetRestoreInfo();
                    external.UnLinkFromComObject();
                }
                _worksheet.Elements.Remove(element);
                _layout.RemoveElement(element);
                _markerHistory.RemoveMarker(element);
            });
        }

        private static IExternalElement ExternalRuntimeOf(IVisualElement element)
        {
            var runtimeElement = element as IVisualRuntimeElement;
            return runtimeElement != null ? runtimeElement.Runtime as IExternalElement : null;
        }

        protected override void DoUndo()
        {
            _elements.ForEach(element =>
            {
                element.IsCut = false;
                _worksheet.Elements.Add(element);
                _layout.AddElement(element);
                var external = ExternalRuntimeOf(element);
                if (external != null)
                {
                    external.InitWithComObject(_comObjects[external]);
                }
                _markerHistory.Touch(element);
            });
            // Elements return first so links and marker pairings have their ends again when their
            // commands are undone, newest first.
            Enumerable.Reverse(_unlinkCommands).ToList().ForEach(command => command.Undo());
        }

        protected override void DoRedo()
        {
            // Same order as execute: links and pairings go before the elements they touch.
            _unlinkCommands.ForEach(command => command.Redo());
            RemoveElements();
        }
    }
}
