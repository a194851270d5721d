/*
 * An undoable command that links an in-marker and an out-marker in both directions. If the
 * in-marker is already linked elsewhere, a nested UnlinkMarkerCommand is prepared at construction
 * and run inside this command before the new link is made. After each change, datapoint types
 * along the chain are recomputed, and the subtype chains are revalidated from the elements behind
 * both markers' connection points. Undo restores the previous link last.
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

    public class LinkMarkerCommand : UndoableCommand
    {
        private readonly InMarkerElement _inMarker;
        private readonly OutMarkerElement _outMarker;
        private readonly IDatatypeQueryProvider _datatypeProvider;
        private readonly UpdateDatapointTypesInChain _linkChain;
        private readonly FollowLinkChainSubtypeValidator _subtypeValidator;
        private readonly UnlinkMarkerCommand _unlinkCommand;

        public LinkMarkerCommand(InMarkerElement inMarker, OutMarkerElement outMarker, IDatatypeQueryProvider datatypeProvider, ICommandCreator commandCreator)
        {
            _inMarker = inMarker;
            _outMarker = outMarker;
            _datatypeProvider = datatypeProvider;
            _linkChain = new UpdateDatapointTypesInChain(datatypeProvider);
            _subtypeValidator = new FollowLinkChainSubtypeValidator(datatypeProvider);

            if (_inMarker.OutMarkerElement != null)
            {
                // The nested unlink has its UndoManager cleared, and it is executed, undone and
                // redone only from within this command.
                _unlinkCommand = commandCreator.Create<UnlinkMarkerCommand, IVisualMarker, IVisualMarker, IDatatypeQueryProvider>(inMarker, _inMarker.OutMarkerElement, _datatypeProvider);
                _unlinkCommand.UndoManager = null;
            }
        }

        protected override Expression<Func<string>> DescriptionGetter
        {
            get { return () => CommandText.AddMarkerLink; }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get
            {
                // Rejects a link that already exists, data types that do not conform between the
                // two connection points, and cases where the prepared unlink could not run.
                yield return new PredicateValidator(() => !_outMarker.InMarkerElements.Contains(_inMarker));
                yield return new DataTypeConformanceValidator(_datatypeProvider, _inMarker.ConnectionPoint, _outMarker.ConnectionPoint);
                yield return new PredicateValidator(() => _unlinkCommand == null || _unlinkCommand.CanExecute().Success);
            }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get
            {
                yield return _outMarker.Name;
                yield return _inMarker.Name;
            }
        }

        protected override void DoExecute()
        {
            DoIt(false);
        }

        private void DoIt(bool redo)
        {
            // The old link is removed first. On redo the nested command gets Redo instead of
            // Execute.
            If.NotNull(_unlinkCommand, () =>
                                            { if (redo) _unlinkCommand.Redo(); else _unlinkCommand.Execute(); });

            _inMarker.LinkToOutMarker(_outMarker);
            _outMarker.LinkToInMarker(_inMarker);

            _linkChain.UpdateFor(_inMarker.ConnectionPoint, _outMarker.ConnectionPoint);

            // Elements are looked up in the repository by the connection points' element ids, and
            // the chain on each side is revalidated.
            _subtypeValidator.ValidateChain(_datatypeProvider.Repository.Lookup<IVisualRuntimeElement>(_inMarker.ConnectionPoint.ElementId));
            _subtypeValidator.ValidateChain(_datatypeProvider.Repository.Lookup<IVisualRuntimeElement>(_outMarker.ConnectionPoint.ElementId));
        }

        protected override void DoUndo()
        {
            // Undo clears both directions of the link and repeats the type update and validation.
            // Only then does the nested undo restore any link the in-marker had before, so that
            // earlier link returns once this one is gone.
            _inMarker.LinkToOutMarker(null);
            _outMarker.UnlinkFromInMarker(_inMarker);
            
            _linkChain.UpdateFor(_inMarker.ConnectionPoint, _outMarker.ConnectionPoint);

            _subtypeValidator.ValidateChain(_datatypeProvider.Repository.Lookup<IVisualRuntimeElement>(_inMarker.ConnectionPoint.ElementId));
            _subtypeValidator.ValidateChain(_datatypeProvider.Repository.Lookup<IVisualRuntimeElement>(_outMarker.ConnectionPoint.ElementId));

            If.NotNull(_unlinkCommand, () => _unlinkCommand.Undo());
        }

        protected override void DoRedo()
        {
            DoIt(true);
        }
    }
}
