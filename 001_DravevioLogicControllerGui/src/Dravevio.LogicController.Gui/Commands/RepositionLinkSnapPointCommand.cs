/*
 * Records a snap point drag for undo and redo. Execute does nothing; undo moves the point back by
 * start minus end, and redo moves it by end minus start. Example: start (10,10) and end (30,5)
 * give an undo move of (-20,5) and a redo move of (20,-5).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Dravevio.LogicController.Gui.Adorners;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Commands
{
	internal class RepositionLinkSnapPointCommand : UndoableCommand
	{
		private readonly Point _start;
		private readonly Point _end;
		private readonly DragableLinePoint _link;

		public RepositionLinkSnapPointCommand(Point start, Point end, DragableLinePoint link)
		{
			_start = start;
			_end = end;
			_link = link;
		}

		protected override Expression<Func<string>> DescriptionGetter
		{
			get { return () => CommandText.MoveSnapPoint; }
		}

		protected override IEnumerable<ICommandValidator> Validators
		{
			get { return Enumerable.Empty<ICommandValidator>(); }
		}

		protected override IEnumerable<object> DescriptionFormatArgs
		{
			// A link with no name is described with the generic link text.
			get { return new[] { string.IsNullOrEmpty(_link.Link.LinkName) ? LinkText.Link : _link.Link.LinkName }; }
		}

		protected override void DoExecute()
		{
		}

		protected override void DoUndo()
		{
			_link.Move(_start.X - _end.X, _start.Y - _end.Y);
		}

		protected override void DoRedo()
		{
			_link.Move(_end.X - _start.X, _end.Y - _start.Y);
		}
	}
}
