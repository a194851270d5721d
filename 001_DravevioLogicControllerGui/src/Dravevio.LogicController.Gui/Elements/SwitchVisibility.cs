/*
 * Collects a batch of visibility changes for in-points and applies them together. Callers chain
 * For, MakeVisible or MakeInvisible to fill the list, then call Do once. Do first finds the points
 * to be hidden that are still linked. If there are any, it asks the user through a feedback
 * message on the command creator's message bus, sends a delete message for each of those links,
 * and then applies the switch. Each applied entry sets IsVisible and, when the point holds no
 * value, removes its connection point from the datatype manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    public class SwitchVisibility
    {
        private readonly ICommandCreator _commandCreator;

        /// <summary>
        /// Each entry pairs a point with its target visibility in call order. Duplicates are not
        /// merged, so the last entry for a point wins when the switch runs.
        /// </summary>
        private readonly List<Tuple<IVisualInPoint, bool>> _points = new List<Tuple<IVisualInPoint, bool>>();

        public SwitchVisibility(ICommandCreator commandCreator)
        {
            _commandCreator = commandCreator;
        }

        public SwitchVisibility For(IVisualInPoint point, bool visible)
        {
            _points.Add(Tuple.Create(point, visible));
            return this;
        }

        public SwitchVisibility MakeInvisible(params IVisualInPoint[] points)
        {
            points.Foreach(p => _points.Add(Tuple.Create(p, false)));
            return this;
        }

        public SwitchVisibility MakeVisible(params IVisualInPoint[] points)
        {
            points.Foreach(p => _points.Add(Tuple.Create(p, true)));
            return this;
        }

        public void Do()
        {
            // Only points that are being hidden and are currently linked need unlinking first.
            var toUnlink = _points.Where(tuple => !tuple.Item2 && tuple.Item1.IsLinked).ToList();

            if (toUnlink.Any())
            {
                // The warning quotes every affected point but names only the element of the first
                // one.
                var feedback = new UserFeedbackMessage(
                    string.Format(CommandText.ChangeVisibilitesWarning,
                                  toUnlink.Select(tuple => tuple.Item1).Quote(), toUnlink[0].Item1.Element.Name),
                    System.Windows.MessageBoxButton.OKCancel,
                    System.Windows.MessageBoxImage.Question);
                _commandCreator.MessageBus.Send(feedback);
                // ShouldExecute is read right after Send, so the user's answer must be set by the
                // time Send returns.
                if (feedback.ShouldExecute)
                {
                    Unlink(toUnlink);
                    PerformSwitch();
                }
                else
                {
                    // Declining changes nothing, not even the points that needed no unlinking, and
                    // the caller sees an exception.
                    throw new OperationCanceledException();
                }
            }
            else
            {
                PerformSwitch();
            }
        }

        private void Unlink(List<Tuple<IVisualInPoint, bool>> toUnlink)
        {
            toUnlink.Foreach(tuple => _commandCreator.MessageBus.Send(new DeleteLinkMessage(tuple.Item1.LinkId)));
        }

        private void PerformSwitch()
        {
            _points.ForEach(tuple =>
                                {
                                    tuple.Item1.IsVisible = tuple.Item2;
                                    // This runs for points made visible as well as hidden ones;
                                    // only points without a value lose their datatype
                                    // registration.
                                    if (tuple.Item1.Value != null) return;
                                    tuple.Item1.Element.Runtime.Context.DatapointTypeManager.Remove((IConnectionPoint)tuple.Item1.RuntimeIn);
                                });
        }
    }
}
