/*
 * An undoable command that removes a composite function block template from the
 * CompositeFunctionBlocks collection once the user confirms. Execution asks the question through
 * the message bus and then either removes the template or marks the command canceled. Undo adds
 * the same template instance back, and redo removes it again without asking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class DeleteCompositeFunctionBlockCommand : UndoableCommand
    {
        private readonly IElementTemplate _template;
        private readonly IMessageBus _messageBus;
        private readonly CompositeFunctionBlocks _compositeFunctionBlocks;

        public DeleteCompositeFunctionBlockCommand(IElementTemplate template, IMessageBus messageBus, CompositeFunctionBlocks compositeFunctionBlocks)
        {
            _template = template;
            _messageBus = messageBus;
            _compositeFunctionBlocks = compositeFunctionBlocks;
        }

        protected override Expression<Func<string>> DescriptionGetter
        {
            get { return () => CommandText.DeleteCompositeFunctionBlockTemplate; }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get { return Enumerable.Empty<ICommandValidator>(); }
        }

        /// <summary>
        /// Supplies the template title as the single argument of the formatted command description.
        /// </summary>
        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get { yield return _template.MetaInfo.Title; }
        }

        protected override void DoExecute()
        {
            UndoManager = null;
            // The confirmation text is built from the same title. ShouldExecute is read straight
            // after Send returns, so the answer has to be set on this message object while it is
            // being sent.
            var message = new UserFeedbackMessage(string.Format(Resources.DeleteCfbConfirmation, _template.MetaInfo.Title), MessageBoxButton.YesNo, MessageBoxImage.Question);
            _messageBus.Send(message);

            if (message.ShouldExecute)
            {
                _compositeFunctionBlocks.Remove(_template);
                return;
            }

            // Answering No leaves the collection unchanged and flags the command as canceled.
            IsCanceled = true;
        }

        protected override void DoUndo()
        {
            _compositeFunctionBlocks.Add(_template);
        }

        protected override void DoRedo()
        {
            _compositeFunctionBlocks.Remove(_template);
        }
    }
}
