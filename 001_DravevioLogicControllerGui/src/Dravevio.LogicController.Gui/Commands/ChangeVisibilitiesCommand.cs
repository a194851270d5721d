/*
 * Sets one visibility value on a fixed set of connection points, as an undoable command. If any
 * point is linked, it asks the user over the message bus with a warning built from the description
 * arguments. On confirmation it deletes each point's links through DeleteLinkMessage and then
 * applies the visibility. On refusal it marks the command canceled. Undo sets every point to the
 * opposite value, and redo applies the value again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
	public class ChangeVisibilitiesCommand : UndoableCommand
	{
		private readonly List<IVisualConnectionPoint> _points;
		private readonly bool _isVisible;
		private IMessageBus _messageBus;

		public ChangeVisibilitiesCommand(IEnumerable<IVisualConnectionPoint> points, bool isVisible, IMessageBus messageBus)
		{
			// Copies the points into a list so that execute, undo and redo all act on the same
			// set.
			_points = points.ToList();
			_isVisible = isVisible;
			_messageBus = messageBus;
		}

		protected override Expression<Func<string>> DescriptionGetter
		{
			get { return () => CommandText.ChangeVisibility;}
		}

		protected override IEnumerable<ICommandValidator> Validators
		{
			get { return Enumerable.Empty<ICommandValidator>(); }
		}

		protected override IEnumerable<object> DescriptionFormatArgs
		{
			get
			{
				// Describes the change by the first point's name, its element's name and the
				// inverse of its current visibility.
				return new object[] {_points[0].Name, (_points[0] as VisualConnectionPoint).Element.Name, !_points[0].IsVisible};
			}
		}

		protected override void DoExecute()
		{
			if (_points.Any(point => point.IsLinked))
			{
				var messageToSend = new UserFeedbackMessage(String.Format(CommandText.ChangeVisibilityWarning, DescriptionFormatArgs.ToArray()), MessageBoxButton.OKCancel, MessageBoxImage.Question);
				_messageBus.Send(messageToSend);
				if (messageToSend.ShouldExecute)
				{
					_points.Foreach(point => 
					{
						DeleteLinksIfNeeded(point);
						point.IsVisible = _isVisible;
					});
				}
				else
				{
					IsCanceled = true;
				}
			}
			else
			{
				_points.Foreach(point => point.IsVisible = _isVisible);
			}
		}

		private void DeleteLinksIfNeeded(IVisualConnectionPoint point)
		{
			if (point.IsLinked)
			{
				// An in point holds a single link id, while an out point can hold several, which
				// are copied to an array first so LinkIds is not enumerated while deletes are
				// sent.
				if (point is IVisualInPoint)
				{
					_messageBus.Send(new DeleteLinkMessage(((IVisualInPoint) point).LinkId));
				}
				else if (point is IVisualOutPoint)
				{
					((IVisualOutPoint) point).LinkIds.ToArray().Foreach(id => _messageBus.Send(new DeleteLinkMessage(id)));
				}
			}
		}

		protected override void DoUndo()
		{
			// Sets every point to the opposite of _isVisible rather than to each point's earlier
			// state.
			_points.Foreach(point => point.IsVisible = !_isVisible);
		}

		protected override void DoRedo()
		{
			_points.Foreach(point => point.IsVisible = _isVisible);
		}
	}
}
