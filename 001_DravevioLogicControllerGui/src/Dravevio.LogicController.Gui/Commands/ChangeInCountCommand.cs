/*
 * Changes how many of an element's input points are visible, as an undoable command. The
 * constructor records the visible count as the old count. Execute shows or hides inputs by index
 * until the new count is reached. If hiding would drop linked inputs, it first asks the user over
 * the message bus. On confirmation it sends delete-link messages for the affected inputs, and on
 * refusal it marks the command canceled. Undo and redo walk the inputs back to the old or new
 * count and then call Raise on the element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Properties;
using System.Linq;

namespace Dravevio.LogicController.Gui.Commands
{
	public class ChangeInCountCommand : UndoableCommand
	{
		private IVisualRuntimeElement _element;
		private readonly uint _newCount;
		private IEnumerable<IVisualInPoint> _ins;
		private IMessageBus _messageBus;
		private uint _oldCount;

		public ChangeInCountCommand(IVisualRuntimeElement element, uint newCount, IEnumerable<IVisualInPoint> ins, IMessageBus messageBus)
		{
			_element = element;
			_newCount = newCount;
			_ins = ins;
			_messageBus = messageBus;
			// Taken at construction, before any execute, so it holds the pre-change count used by
			// undo and by the description.
			_oldCount = (UInt16)_ins.Count(i => i.IsVisible);
		}

		protected override Expression<Func<string>> DescriptionGetter
		{
			get { return () => CommandText.ChangeInCount; }
		}

		protected override IEnumerable<ICommandValidator> Validators
		{
			get
			{
                // Together these allow counts from 2 through 16 inclusive.
                yield return new PredicateValidator(() => _newCount >= 2);
                yield return new PredicateValidator(() => _newCount <= 16);
			}
		}

		protected override IEnumerable<object> DescriptionFormatArgs
		{
			get
			{
				return new object[]
				{
					_element.Name,
					_oldCount,
					_newCount
				};
			}
		}

		protected override void DoExecute()
		{
			// Equal counts fall through to IncreaseCount, whose loop then runs zero times.
			if (_newCount < _ins.Visible().Count())
			{
				SafeDecreaseCountWithUserFeedback();
			}
			else
			{
				IncreaseCount(_ins.Visible().Count(), _newCount);
			}
		}

		/// <summary>
		/// Shows the inputs at indices current through newCount-1, which assumes the visible inputs
		/// form a prefix of _ins; for example, current 3 and newCount 5 show indices 3 and 4.
		/// </summary>
		private void IncreaseCount(int current, uint newCount)
		{
			for (int i = current; i < newCount; i++)
			{
				_ins.ElementAt(i).IsVisible = true;
			}
		}
		private void SafeDecreaseCountWithUserFeedback()
		{
			if (ItIsPossibleToLoseLinks())
			{
				var messageToSend = new UserFeedbackMessage(String.Format(CommandText.ChangeVisibilityWillLoseLinksWarning, new object[0]), MessageBoxButton.OKCancel, MessageBoxImage.Question);
				_messageBus.Send(messageToSend);
				// ShouldExecute is read right after Send, so the user's answer must be set on the
				// message during that call.
				if (messageToSend.ShouldExecute)
				{
					// Links go before hiding, and idx counts only visible inputs, so with newCount
					// 2 the links on visible inputs 2 and up are deleted.
					_ins.Visible().For((idx, @in) =>
					{
						if (((IVisualConnectionPoint)@in).IsLinked && idx >= _newCount)
						{
							_messageBus.Send(new DeleteLinkMessage(@in.LinkId));
						}
					});
					DecreaseCount(_ins.Visible().Count(), _newCount);
				}
				else
				{
					IsCanceled = true;
				}
			}
			else
			{
				DecreaseCount(_ins.Visible().Count(), _newCount);
			}
		}

		/// <summary>
		/// Hides from the top down: current 5 and newCount 2 hide indices 4, 3 and 2.
		/// </summary>
		private void DecreaseCount(int current, uint newCount)
		{
			for (int i = current - 1; i >= newCount; i--)
			{
				_ins.ElementAt(i).IsVisible = false;
			}
		}

		/// <summary>
		/// Scans every input, visible or not, for a link at an index at or beyond the new count.
		/// </summary>
		private bool ItIsPossibleToLoseLinks()
		{
			bool itIs = false;
			_ins.For((index, point) =>
			{
				if (index >= _newCount && point.IsLinked)
				{
					itIs = true;
				}

			});
			return itIs;
		}

		protected override void DoUndo()
		{
			// Picks the direction from the stored counts and walks from whatever is currently
			// visible to the old count.
			if (_oldCount > _newCount)
			{
				IncreaseCount(_ins.Visible().Count(), _oldCount);
			}
			else
			{
				DecreaseCount(_ins.Visible().Count(), _oldCount);
			}
			_element.Raise();
		}

		protected override void DoRedo()
		{
			if (_oldCount < _newCount)
			{
				IncreaseCount(_ins.Visible().Count(), _newCount);
			}
			else
			{
				DecreaseCount(_ins.Visible().Count(), _newCount);
			}
			_element.Raise();
		}
	}
}
