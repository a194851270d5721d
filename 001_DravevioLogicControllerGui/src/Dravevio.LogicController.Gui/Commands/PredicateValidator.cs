/*
 * Adapts a bool delegate into a validator and calls the delegate again on every Validate.
 */
using System;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
	public class PredicateValidator : ICommandValidator
	{
		private readonly Func<bool> _validator;

		public PredicateValidator(Func<bool> validator)
		{
			_validator = validator;
		}

		public ValidationResult Validate()
		{
			return new ValidationResult(_validator());
		}
	}
}
