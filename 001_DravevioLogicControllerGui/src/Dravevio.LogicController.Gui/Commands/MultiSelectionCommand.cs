/*
 * Groups several undoable commands into a single undo entry. The commands are copied into a list,
 * each is validated through its own CanExecute, and they execute in order with their undo manager
 * detached. If one throws, those already executed are undone and the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
	public class MultiSelectionCommand : UndoableCommand
	{
		private readonly IEnumerable<IUndoableCommand> _commands;
		private readonly Expression<Func<string>> _descriptionGetter;
		private readonly object[] _descriptionArgs;

		public MultiSelectionCommand(IEnumerable<IUndoableCommand> commands,
		                             Expression<Func<string>> descriptionGetter,
		                             params object[] descriptionArgs)
		{
			// ToList fixes the set, so validation, execute, undo and redo all see the same
			// instances.
			_commands = commands.ToList();
			_descriptionGetter = descriptionGetter;
			_descriptionArgs = descriptionArgs;
		}

		protected override Expression<Func<string>> DescriptionGetter
		{
			get { return _descriptionGetter; }
		}

		protected override IEnumerable<ICommandValidator> Validators
		{
			get { return _commands.Select(command => new CommandValidator(command)); }
		}

		protected override IEnumerable<object> DescriptionFormatArgs
		{
			get { return _descriptionArgs; }
		}

		protected override void DoExecute()
		{
			var soFarExecuted = new List<IUndoableCommand>();
			try
			{
				_commands
					.Foreach(command =>
				             {
				             	// Detached so the sub-commands are not recorded individually.
				             	command.UndoManager = null;
				             	command.Execute();
				             	soFarExecuted.Add(command);
				             });
			}
			catch(Exception)
			{
				// The failing command was never added, so it is not undone. Example: A and B
				// succeed and C throws, so A and then B are undone.
				soFarExecuted.ForEach(command => command.Undo());
				throw;
			}
		}

		protected override void DoUndo()
		{
			// Undo runs in the same forward order as execute, not in reverse.
			_commands.Foreach(command => command.Undo());
		}

		protected override void DoRedo()
		{
			_commands.Foreach(command => command.Redo());
		}

		private class CommandValidator : ICommandValidator
		{
			private readonly IUndoableCommand _command;

			public CommandValidator(IUndoableCommand command)
			{
				_command = command;
			}

			public ValidationResult Validate()
			{
				return _command.CanExecute();
			}
		}
	}
}
