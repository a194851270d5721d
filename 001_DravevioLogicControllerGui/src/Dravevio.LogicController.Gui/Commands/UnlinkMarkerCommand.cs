/*
 * Breaks the link between an in-marker and an out-marker as an undoable command. Both markers hold
 * their own side of the link, so each step clears or restores both sides. After that, it refreshes
 * datapoint types along the affected connection points and revalidates subtypes starting from each
 * marker.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using System.Linq;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Commands
{
    public class UnlinkMarkerCommand : UndoableCommand
    {
        private readonly InMarkerElement _inMarker;
        private readonly OutMarkerElement _outMarker;
        private readonly IDatatypeQueryProvider _datatypeProvider;
        private readonly UpdateDatapointTypesInChain _linkChain;
        /// <summary>
        /// Null until the first DoIt; it is filled once and then kept for undo and redo.
        /// </summary>
        private List<IVisualConnectionPoint> _updateableConnectionPoints;
        private readonly FollowLinkChainSubtypeValidator _subtypeValidator;

        public UnlinkMarkerCommand(InMarkerElement inMarker, OutMarkerElement outMarker, IDatatypeQueryProvider datatypeProvider)
        {
            _inMarker = inMarker;
            _outMarker = outMarker;
            _datatypeProvider = datatypeProvider;
            _linkChain = new UpdateDatapointTypesInChain(datatypeProvider);
            _subtypeValidator = new FollowLinkChainSubtypeValidator(datatypeProvider);
        }

        protected override System.Linq.Expressions.Expression<System.Func<string>> DescriptionGetter
        {
            get
            {
                return () => CommandText.DeleteMarkerLink;
            }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get
            {
                // Both sides must still agree that the two markers are linked before the command
                // may run.
                yield return new PredicateValidator(() => _inMarker.OutMarkerElement == _outMarker);
                yield return new PredicateValidator(() => _outMarker.InMarkerElements.Contains(_inMarker));
            }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get { return new object[] { _outMarker.Name, _inMarker.Name }; }
        }

        protected override void DoExecute()
        {
            DoIt();
        }

        private void DoIt()
        {
            _inMarker.LinkToOutMarker(null);
            _outMarker.UnlinkFromInMarker(_inMarker);

            if (_updateableConnectionPoints == null)
            {
                // Gathered only on the first run and after the unlink, so it holds the
                // out-marker's remaining in-markers plus both markers' own points; redo reuses the
                // same set.
                _updateableConnectionPoints = _outMarker.InMarkerElements.Select(m => m.ConnectionPoint).ToList();
                _updateableConnectionPoints.AddRange(new IVisualConnectionPoint[] {_inMarker.ConnectionPoint, _outMarker.ConnectionPoint});
            }

            _linkChain.UpdateFor(_updateableConnectionPoints.ToArray());
            // Each marker is validated on its own, since the two are no longer linked.
            _subtypeValidator.ValidateChain(_outMarker);
            _subtypeValidator.ValidateChain(_inMarker);
        }

        protected override void DoUndo()
        {
            _inMarker.LinkToOutMarker(_outMarker);
            _outMarker.LinkToInMarker(_inMarker);
            // Reuses the list cached by DoIt, so undo depends on an earlier execute having filled
            // it.
            _linkChain.UpdateFor(_updateableConnectionPoints.ToArray());
            _subtypeValidator.ValidateChain(_outMarker);
            _subtypeValidator.ValidateChain(_inMarker);
        }

        protected override void DoRedo()
        {
            DoIt();
        }
    }
}
