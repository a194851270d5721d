/*
 * Changes which input points of an element are shown, unlinking any point that is about to be
 * hidden while it still has a link. The caller's list is edited in place. AsActive collects the
 * points to keep, each with the visibility it had when added. DoExecute snapshots the list, asks
 * the user before unlinking, then rewrites the list through UpdateList. Link removals are kept as
 * sub commands so undo and redo can replay them in step with the list changes.
 */
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui.Commands
{
    public class SwitchVisibilityAndIsActiveCommand : UndoableCommand
    {
        /// <summary>
        /// Owned by the caller and edited in place; membership is kept in step with each point's
        /// IsVisible.
        /// </summary>
        private readonly List<IVisualInPoint> _listToUpdate;
        private readonly ICommandCreator _commandCreator;
        private readonly ICommandContext _context;
        private readonly Action _postExecutionAction;
        private readonly List<Info> _toActivate = new List<Info>();
        private readonly List<Info> _wereActiveBefore = new List<Info>();
        private readonly List<DeleteLinkCommand> _deleteCommands = new List<DeleteLinkCommand>();

        public SwitchVisibilityAndIsActiveCommand(List<IVisualInPoint> listToUpdate, 
                                                  ICommandCreator commandCreator,
                                                  ICommandContext context,
                                                  Action postExecutionAction)
        {
            _listToUpdate = listToUpdate;
            _commandCreator = commandCreator;
            _context = context;
            // A null callback becomes a no-op, so the later calls need no null check.
            _postExecutionAction = postExecutionAction ?? new Action(() => { });
        }

        public SwitchVisibilityAndIsActiveCommand AsActive(IVisualInPoint point)
        {
            // Visibility is read at the AsActive call, and that value is what UpdateList writes
            // back later.
            _toActivate.Add(new Info { Point = point, IsVisible = point.IsVisible });
            return this;
        }

        protected override System.Linq.Expressions.Expression<System.Func<string>> DescriptionGetter
        {
            get { return () => CommandText.SwitchVisibility; }
        }

        protected override IEnumerable<ICommandValidator> Validators
        {
            get { return Enumerable.Empty<ICommandValidator>(); }
        }

        protected override IEnumerable<object> DescriptionFormatArgs
        {
            get { return Enumerable.Empty<object>(); }
        }

        protected override void DoExecute()
        {
            _wereActiveBefore.AddRange(_listToUpdate.Select(point => new Info { Point = point, IsVisible = point.IsVisible}));
            // Points to hide are those in the list now but not marked active; for example, list
            // {A, B} with A and C marked active gives {B}.
            var unlinkPoints = _wereActiveBefore.Select(info => info.Point).ToList().Except(_toActivate.Select(info => info.Point)).ToList();

            if (unlinkPoints.Any(info => info.IsLinked))
            {
                var warning = new UserFeedbackMessage(string.Format(CommandText.ChangeVisibilitesWarning, unlinkPoints.Select(point => point).Quote(), unlinkPoints[0].Element.Name), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                _commandCreator.MessageBus.Send(warning);
                // If the user declines, the exception leaves the method before any link or
                // visibility has changed.
                if (!warning.ShouldExecute)
                {
                    throw new OperationCanceledException();
                }
                Unlink(unlinkPoints.Where(info => info.IsLinked).ToList());
            }
            UpdateList(_toActivate);

            _postExecutionAction();
        }

        private void UpdateList(List<Info> activate)
        {
            // Example: list {A, B} and activate {B, C}; A is dropped and set invisible, C is
            // appended, then B and C get their recorded visibility.
            var listForDeactivation = _listToUpdate.Except(activate.Select(info => info.Point)).ToList();
            listForDeactivation.ForEach(point =>
                                            {
                                                _listToUpdate.Remove(point);
                                                point.IsVisible = false;
                                            });

            activate.ForEach(info =>
                                 {
                                     if (!_listToUpdate.Contains(info.Point))
                                     {
                                         _listToUpdate.Add(info.Point);
                                     }
                                     info.Point.IsVisible = info.IsVisible;
                                 });
        }

        private void Unlink(List<IVisualInPoint> allWithLinksToRemove)
        {
            // GetLayout returns a delegate, so the second call yields the layout itself.
            var layout = _context.GetLayout()();
            var link = layout.Repository.Lookup<IVisualLink>(allWithLinksToRemove.First().LinkId);
            // The worksheet is found from the first point's link and is used for every delete
            // command.
            var worksheet = layout.Worksheets.First(ws => ws.Links.Contains(link));

            _deleteCommands.AddRange(allWithLinksToRemove.Select(point => _commandCreator.Create<DeleteLinkCommand, Layout, Worksheet, IVisualLink, IDatatypeQueryProvider>(layout, worksheet, layout.Repository.Lookup<IVisualLink>(point.LinkId), _context.DatatypeQueryProvider)));
            // Each deletion runs at once; with no undo manager it isn't recorded on its own, and
            // this command's undo and redo replay it instead.
            _deleteCommands.Foreach(cmd =>
                                        {
                                            cmd.UndoManager = null;  // disable undo for this sub command
                                            cmd.CanExecute();
                                            cmd.Execute();
                                        });
        }

        protected override void DoUndo()
        {
            // Undo restores the list before restoring links, the reverse of the order in execute.
            UpdateList(_wereActiveBefore);
            _deleteCommands.Foreach(cmd => cmd.Undo());
            _postExecutionAction();
        }

        protected override void DoRedo()
        {
            _deleteCommands.Foreach(cmd => cmd.Redo());
            UpdateList(_toActivate);
            _postExecutionAction();
        }

        /// <summary>
        /// Pairs a point with the visibility to give it when it is placed in the list.
        /// </summary>
        private class Info
        {
            public IVisualInPoint Point;
            public bool IsVisible;
        }
    }
}
