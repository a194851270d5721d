/*
 * An undoable removal of a single link from a worksheet and the layout. After the link is
 * detached, datapoint types are recomputed on both sides of the former connection, and the subtype
 * chains starting from both elements are revalidated. Undo re-adds the link and re-runs these
 * updates from the in point only, because the two sides form one chain again.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class DeleteLinkCommand : UndoableCommand
    {
        private readonly Layout _layout;
        private readonly Worksheet _worksheet;
        private readonly IVisualLink _link;
        private readonly UpdateDatapointTypesInChain _linkChain;
        private readonly FollowLinkChainSubtypeValidator _subtypeValidator;

        public DeleteLinkCommand(Layout layout, Worksheet worksheet, IVisualLink link, IDatatypeQueryProvider datatypeProvider)
        {
            _layout = layout;
            _worksheet = worksheet;
            _link = link;
            _linkChain = new UpdateDatapointTypesInChain(datatypeProvider);
            _subtypeValidator = new FollowLinkChainSubtypeValidator(layout);
        }

        protected override Expression<Func<string>> DescriptionGetter
        {
            get { return () => CommandText.DeleteLink; }
        }

        /// <summary>
        /// No validators are yielded, so deleting a link is always allowed.
        /// </summary>
        protected override IEnumerable<ICommandValidator> Validators
        {
            get { yield break; }
        }

        /// <summary>
        /// Yields four description arguments in order: the out point name, its element's name
        /// looked up in the layout repository, the in point name, and that element's name.
        /// </summary>
        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get
            {
                yield return _link.OutPoint.Name;
                yield return _layout.Repository.Lookup<IVisualRuntimeElement>(_link.OutPoint.ElementId).Name;
                yield return _link.InPoint.Name;
                yield return _layout.Repository.Lookup<IVisualRuntimeElement>(_link.InPoint.ElementId).Name;
            }
        }

        protected override void DoExecute()
        {
            _link.UnbindFromEvents();
            _worksheet.Links.Remove(_link);
            _layout.RemoveLink(_link);
            // Both points are passed because each one now ends its own chain, and their types may
            // have changed independently.
            _linkChain.UpdateFor(_link.InPoint, _link.OutPoint);
            _subtypeValidator.ValidateChain(_link.InPoint.Element);
            _subtypeValidator.ValidateChain(_link.OutPoint.Element);
        }

        protected override void DoUndo()
        {
            _layout.ReAddLink(_link);
            _worksheet.Links.Add(_link);
            _linkChain.UpdateFor(_link.InPoint);
            _subtypeValidator.ValidateChain(_link.InPoint.Element);
        }

        /// <summary>
        /// Redo repeats the execute steps in the same order.
        /// </summary>
        protected override void DoRedo()
        {
            _link.UnbindFromEvents();
            _worksheet.Links.Remove(_link);
            _layout.RemoveLink(_link);
            _linkChain.UpdateFor(_link.InPoint, _link.OutPoint);
            _subtypeValidator.ValidateChain(_link.InPoint.Element);
            _subtypeValidator.ValidateChain(_link.OutPoint.Element);
        }
    }
}
