/*
 * Changes one value through a setter that receives the (from, to) pair, as an undoable command
 * that can chain a follow-up command. Execute applies the value and then asks a factory, given the
 * stored context, for a follow-up command. If the factory returns one, it runs inline with its
 * UndoManager cleared, and this command's undo and redo drive it. An OperationCanceledException
 * during execute rolls the change back and marks the command canceled. A validator rejects changes
 * where the old and new values are equal, unless this is suppressed.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
	public class ChangePropertyCommand<T> : UndoableCommand
	{
		private readonly string _oldValueDescription;
		private readonly string _newValueDescription;
		private readonly Action<T, T> _setter;
		private readonly T _newValue;
		private readonly bool _supressDifferentValueValidation;
		/// <summary>
		/// Defaults to a factory returning null, so the follow-up step is skipped when none is
		/// given.
		/// </summary>
		private readonly Func<ICommandContext, UndoableCommand> _afterValueChanged;
		private readonly ICommandContext _context;
		private readonly T _oldValue;
		private UndoableCommand _afterCommand;

		public ChangePropertyCommand(T oldValue, Action<T, T> setter, T newValue, bool supressDifferentValueValidation, Func<ICommandContext, UndoableCommand> afterValueChangedCommand, ICommandContext context)
		{
			_setter = setter;
			_newValue = newValue;
			_supressDifferentValueValidation = supressDifferentValueValidation;
			_afterValueChanged = afterValueChangedCommand ?? ((ctx) => null);
			_context = context;
			_oldValue = oldValue;
		}

		/// <summary>
		/// Builds the command with no follow-up factory and a null context.
		/// </summary>
		public ChangePropertyCommand(T oldValue, Action<T, T> setter, T newValue, bool supressDifferentValueValidation = false) : this(oldValue, setter, newValue, supressDifferentValueValidation, null, null)
		{}

		/// <summary>
		/// The two description strings, when not null, replace the raw values in the command
		/// description.
		/// </summary>
		public ChangePropertyCommand(T oldValue, Action<T, T> setter, T newValue, string oldValueDescription, string newValueDescription, bool supressDifferentValueValidation = false, int reserved = 0) : this(oldValue, setter, newValue, supressDifferentValueValidation)
		{
			_oldValueDescription = oldValueDescription;
			_newValueDescription = newValueDescription;
		}

		protected override Expression<Func<string>> DescriptionGetter
		{
			get { return () => CommandText.ChangeProperty; }
		}

		protected override IEnumerable<ICommandValidator> Validators
		{
			get
			{
				if (!_supressDifferentValueValidation)
				{
					yield return new DifferentValueValidator(_oldValue, _newValue);
				}
			}
		}

		protected override IEnumerable<object> DescriptionFormatArgs
		{
			get
			{
				return new object[]
				{
					_oldValueDescription ?? (object)_oldValue, 
					_newValueDescription ?? (object)_newValue
				};
			}
		}

		protected override void DoExecute()
		{
			try
			{
				_setter(_oldValue, _newValue);
				// The follow-up is built only after the setter has applied the new value, so the
				// factory sees the changed state.
				_afterCommand = _afterValueChanged(_context);
				If.NotNull(_afterCommand, () =>
				{
					// The UndoManager is cleared before running, and the follow-up's Undo and Redo
					// are then called only from this command's DoUndo and DoRedo.
					_afterCommand.UndoManager = null;
					_afterCommand.CanExecute();
					_afterCommand.Execute();
				});
			}
			catch (OperationCanceledException)
			{
				// The rollback calls the setter with the values reversed and undoes the follow-up
				// if one was already created.
				DoUndo();
				IsCanceled = true;
			}
		}

		private class DifferentValueValidator : ICommandValidator
		{
			private readonly T _oldValue;
			private readonly T _newValue;
			
			public DifferentValueValidator(T oldValue, T newValue)
			{
				_oldValue = oldValue;
				_newValue = newValue;
			}

			public ValidationResult Validate()
			{
				// Object.Equals treats two nulls as equal, so a change from null to null also
				// fails.
				if (Object.Equals(_oldValue, _newValue))
				{
					return new ValidationResult(false);
				}
				return ValidationResult.Succeeded;
			}
		}

		protected override void DoUndo()
		{
			// The arguments are swapped so the setter runs from the new value back to the old one.
			_setter(_newValue, _oldValue);
			If.NotNull(_afterCommand, () =>
			{
				_afterCommand.Undo();
			});
		}

		protected override void DoRedo()
		{
			_setter(_oldValue, _newValue);
			If.NotNull(_afterCommand, () =>
			{
				_afterCommand.Redo();
			});
		}
	}
}
