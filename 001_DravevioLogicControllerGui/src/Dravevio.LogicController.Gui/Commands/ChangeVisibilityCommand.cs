/*
 * Toggles whether a connection point is shown, as an undoable command. When the point is linked,
 * the user is asked through the message bus first. On OK, the command builds one DeleteLinkCommand
 * per attached link, runs them, then sets the visibility; on Cancel, it marks itself cancelled and
 * leaves the point as it was. The delete commands are kept so that undo and redo can replay them
 * around the visibility change, in reverse and forward order.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Knx.Ets.Model.Datatype;

namespace Dravevio.LogicController.Gui.Commands
{
    public class ChangeVisibilityCommand : UndoableCommand
    {
        private readonly IVisualConnectionPoint _point;
        private readonly bool                   _isVisible;
        private readonly IMessageBus            _messageBus;
        private readonly Layout                 _layout;
        private readonly ICommandCreator        _commandCreator;
        private readonly IDatatypeQueryProvider _datatypeQueryProvider;
        /// <summary>
        /// Stays null when the point had no links or the user cancelled; it is filled only on the
        /// confirmed linked path of DoExecute.
        /// </summary>
        private List<DeleteLinkCommand>         _deletedLinks;

        public ChangeVisibilityCommand(IVisualConnectionPoint point,
                                       bool                   isVisible,
                                       Layout                 layout,
                                       ICommandCreator        commandCreator,
                                       IDatatypeQueryProvider datatypeQueryProvider,
                                       IMessageBus            messageBus)
        {
            _point                = point;
            _isVisible            = isVisible;
            _messageBus           = messageBus;
            _layout               = layout;
            _commandCreator       = commandCreator;
            _datatypeQueryProvider = datatypeQueryProvider;
        }

        protected override System.Linq.Expressions.Expression<System.Func<string>> DescriptionGetter
        {
            get { return () => CommandText.ChangeVisibility; }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get { return Enumerable.Empty<ICommandValidator>(); }
        }

        /// <summary>
        /// Gives the point name, the owning element's name and the negated current visibility.
        /// These are read before the change, so !IsVisible is the value being switched to. The same
        /// arguments format the warning text in DoExecute.
        /// </summary>
        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get
            {
                return new object[]
                       {
                           _point.Name,
                           (_point as VisualConnectionPoint).Element.Name,
                           !_point.IsVisible
                       };
            }
        }

        protected override void DoExecute()
        {
            // Changing a linked point deletes all of its links, so the user is asked first.
            if (_point.IsLinked)
            {
                var message = new UserFeedbackMessage(string.Format(CommandText.ChangeVisibilityWarning,
                                                                    DescriptionFormatArgs.ToArray()),
                                                      buttons: System.Windows.MessageBoxButton.OKCancel,
                                                      icon: System.Windows.MessageBoxImage.Question);

                // The answer is read from the same message object right after Send returns.
                _messageBus.Send(message);
                if (message.ShouldExecute)
                {
                    _deletedLinks = GetDeleteLinksCommands(_point);
                    // Every delete command is asked CanExecute in a first pass and executed in a
                    // second pass, so links are gone before the visibility changes.
                    _deletedLinks.ForEach(cmd => cmd.CanExecute());
                    _deletedLinks.ForEach(cmd => cmd.Execute());
                    _point.IsVisible = _isVisible;
                }
                else
                    IsCanceled = true;
            }
            else
                _point.IsVisible = _isVisible;
            
            // Runs on every path, including the cancelled one, so CurrentDataType is raised even
            // when nothing changed.
            _point.Raise(() => _point.CurrentDataType);
        }

        /// <summary>
        /// Returns one DeleteLinkCommand per link on the point, or an empty list when the point is
        /// unlinked or yields no ids.
        /// </summary>
        private List<DeleteLinkCommand> GetDeleteLinksCommands(IVisualConnectionPoint point)
        {
            if (point.IsLinked)
            {
                List<Id> linksIds = new List<Id>();
                // An in-point carries a single LinkId and an out-point a list of LinkIds; any
                // other point kind adds nothing.
                if (point is IVisualInPoint)
                    linksIds.Add((point as IVisualInPoint).LinkId);
                else if (point is IVisualOutPoint)
                    linksIds.AddRange((point as IVisualOutPoint).LinkIds);

                if (linksIds.Any())
                {
                    List<IVisualLink> links = _layout.Links.Where(l => linksIds.Contains(l.Id)).ToList();
                    // The worksheet is found from the first link only and is passed to every
                    // delete command, so all links are taken to sit on that one worksheet. First
                    // throws if no worksheet holds it.
                    var worksheet = _layout.Worksheets.First(ws => ws.Links.Contains(links[0]));
                    var dltCmds = links.Select(l => _commandCreator.Create<DeleteLinkCommand,
                                                                           Layout,
                                                                           Worksheet,
                                                                           IVisualLink,
                                                                           IDatatypeQueryProvider>(_layout,
                                                                                                   worksheet,
                                                                                                   l,
                                                                                                   _datatypeQueryProvider))
                                       .ToList();

                    // The nested commands get no UndoManager; this command undoes and redoes them
                    // itself.
                    dltCmds.ForEach(cmd => cmd.UndoManager = null);
                    return dltCmds;
                }
            }

            return new List<DeleteLinkCommand>();
        }

        protected override void DoUndo()
        {
            // Restores by negating the target value rather than from a stored prior state, so the
            // point is assumed to have held the opposite value. Visibility is reset before links
            // come back, which is the reverse of DoExecute.
            _point.IsVisible = !_isVisible;

            If.NotNull(_deletedLinks,
                       () => _deletedLinks.ForEach(cmd => cmd.Undo()));
        }

        protected override void DoRedo()
        {
            // Links are deleted again before the visibility is reapplied, the same order as
            // DoExecute.
            If.NotNull(_deletedLinks,
                       () => _deletedLinks.ForEach(cmd => cmd.Redo()));

            _point.IsVisible = _isVisible;
        }
    }
}
