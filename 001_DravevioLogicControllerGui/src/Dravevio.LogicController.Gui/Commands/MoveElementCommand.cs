/*
 * Moves a set of clipboard elements and their links to a new origin, possibly on another
 * worksheet, as one undoable step. Execute records the elements' current origin and deletes,
 * through nested DeleteLinkCommands, each link that joins a moved element to something outside the
 * set. It then moves the elements, and the links whose ends are both in the set, from the source
 * worksheet to the target, and shifts elements and link snap points to the new position. Undo
 * reverses the transfer and the position before restoring the deleted links. Redo deletes those
 * links again before moving.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Vector = System.Windows.Vector;

namespace Dravevio.LogicController.Gui.Commands
{
	public class MoveElementCommand : UndoableCommand, System.IDisposable
	{
		private readonly ClipboardElements _elements;
		private readonly Worksheet _targetWorksheet;
		/// <summary>
		/// Not readonly because it is captured when the command executes, not when it is built;
		/// undo and redo both reuse it.
		/// </summary>
		private Point _sourceOrigin;
		private readonly Point _targetOrigin;
		private readonly Layout _layout;
		private readonly IDatatypeQueryProvider _datatypeQueryProvider;
		private readonly ICommandCreator _commandCreator;
		/// <summary>
		/// Holds the nested delete commands made during execute, so undo and redo can replay them.
		/// </summary>
		private readonly List<DeleteLinkCommand> _deletedLinks = new List<DeleteLinkCommand>();

		public MoveElementCommand(ClipboardElements elements, Worksheet targetWorksheet, Point targetOrigin, Layout layout, IDatatypeQueryProvider datatypeQueryProvider, ICommandCreator commandCreator)
		{
			_elements = elements;
			_targetWorksheet = targetWorksheet;
			_targetOrigin = targetOrigin;
			_layout = layout;
			_datatypeQueryProvider = datatypeQueryProvider;
			_commandCreator = commandCreator;
		}

		protected override Expression<System.Func<string>> DescriptionGetter
		{
			get
			{
				if (_elements.Elements.Count() > 1)
				{
					return () => CommandText.MoveElements;
				}

				return () => CommandText.MoveElement;
			}
		}

		protected override IEnumerable<ICommandValidator> Validators
		{
			get { return Enumerable.Empty<ICommandValidator>(); }
		}

		/// <summary>
		/// Several elements format the text with their count; a single element formats it with its
		/// name.
		/// </summary>
		protected override IEnumerable<object> DescriptionFormatArgs
		{
			get
			{
				if (_elements.Elements.Count() > 1)
				{
					return new object[] {_elements.Elements.Count()};
				}

				return new object[] {_elements.Elements.FirstName()};
			}
		}

		protected override void DoExecute()
		{
			// With no elements nothing happens, and _sourceOrigin keeps its default value.
			if (_elements.Elements.Any())
			{
				// Captured before moving so that MoveToPosition's offset and DoUndo's reverse
				// offset can both be computed from it.
				_sourceOrigin = _elements.Elements.Origin();

				// Outside links are deleted while the elements still sit on their source
				// worksheet.
				DeleteDeadConnections();
				ToggleWorksheets(_elements.SourceWorksheet, _targetWorksheet);
				MoveToPosition();

				_elements.Items.Foreach(element => element.IsSelected = true);

				MarkCutState(false);
			}
		}

		private void MoveToPosition()
		{
			// Elements are placed at the target origin directly, but links are shifted by the
			// offset. Example: source (10,20), target (50,70) gives offset (40,50).
			var offset = _targetOrigin - _sourceOrigin;
			_elements.Elements.MoveTo(_targetOrigin);
			_elements.Links.Foreach(l => l.OffsetSnapPoints(offset));
		}

		private void ToggleWorksheets(Worksheet sourceWorksheet, Worksheet targetWorksheet)
		{
			// On the same worksheet nothing is transferred and only the position changes.
			if (sourceWorksheet != targetWorksheet)
			{
				_elements.Elements.Foreach(element => sourceWorksheet.Elements.Remove(element));
				_elements.Links.Foreach(link => sourceWorksheet.Links.Remove(link));
				_elements.Elements.Foreach(element => targetWorksheet.Elements.Add(element));
				// Every link in the set was removed from the source, but only links with both ends
				// in the set are added to the target.
				_elements.Links.Foreach(link =>
				                        {
				                        	if (AreBothSidesOfLinkSelected(link))
				                        	{
				                        		targetWorksheet.Links.Add(link);
				                        	}
				                        });
			}
		}

		private void DeleteDeadConnections()
		{
			// An in point holds a single LinkId, while an out point can fan out through several
			// LinkIds.
			var inDeadLinks =
				from element in _elements.Elements.OfType<IVisualRuntimeElement>()
				from point in element.VisibleIns
				where point.IsLinked
				select _layout.Repository.Lookup<IVisualLink>(point.LinkId);
			var outDeadLinks =
				from element in _elements.Elements.OfType<IVisualRuntimeElement>()
				from point in element.VisibleOuts
				where point.IsLinked
				from id in point.LinkIds
				select _layout.Repository.Lookup<IVisualLink>(id);

			var intersectedLinks = _elements.Links.Where(AreBothSidesOfLinkSelected);
			// Distinct drops a link reached from both ends. Links with both ends selected are
			// excluded, leaving only links to elements outside the set.
			var linksToRemove = inDeadLinks.Concat(outDeadLinks).Distinct().Except(intersectedLinks);

			if (linksToRemove.Any())
			{
				// linksToRemove is a deferred query, evaluated again by Any, First and ToList. The
				// worksheet is found from the first link alone and used for every delete command.
				var worksheet = _layout.Worksheets.First(ws => ws.Links.Contains(linksToRemove.First()));

				var commands = linksToRemove.Select(l => _commandCreator.Create<DeleteLinkCommand, Layout, Worksheet, IVisualLink, IDatatypeQueryProvider>(_layout, worksheet, l, _datatypeQueryProvider)).ToList();
				// Detached from the undo manager so that this command alone drives their Undo and
				// Redo.
				commands.ForEach(cmd => cmd.UndoManager = null);
				_deletedLinks.AddRange(commands);
				// Every nested command is validated before any of them executes.
				_deletedLinks.ForEach(cmd => cmd.CanExecute());
			    _deletedLinks.ForEach(cmd => cmd.Execute());
			}
		}

		private bool AreBothSidesOfLinkSelected(IVisualLink link)
		{
			// True only when the elements at both endpoints are part of the moved set.
			return _elements.Elements.Contains(link.OutPoint.Element) && _elements.Elements.Contains(link.InPoint.Element);
		}

		/// <summary>
		/// The elements are moved back first and the deleted links restored last, mirroring execute
		/// in reverse. With the example above, the snap points shift by (-40,-50).
		/// </summary>
		protected override void DoUndo()
		{
			ToggleWorksheets(_targetWorksheet, _elements.SourceWorksheet);
			_elements.Elements.MoveTo(_sourceOrigin);
			_elements.Links.Foreach(l => l.OffsetSnapPoints(_sourceOrigin - _targetOrigin));
			_deletedLinks.NotNull(() => _deletedLinks.Foreach(cmd => cmd.Undo()));
		}

		/// <summary>
		/// The links are deleted again before the move, in the same order as execute.
		/// </summary>
		protected override void DoRedo()
		{
			_deletedLinks.NotNull(() => _deletedLinks.Foreach(cmd => cmd.Redo()));
			ToggleWorksheets(_elements.SourceWorksheet, _targetWorksheet);
			MoveToPosition();
		}

		/// <summary>
		/// Disposing only clears the cut flag on every item.
		/// </summary>
		public void Dispose()
		{
			MarkCutState(false);
		}

		private void MarkCutState(bool isCut)
		{
			_elements.Items.Foreach(element => element.IsCut = isCut);
		}
	}
}
