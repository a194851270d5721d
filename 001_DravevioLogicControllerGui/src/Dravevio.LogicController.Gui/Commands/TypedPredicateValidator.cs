/*
 * Wraps a boolean check as a command validator: a true result gives a plain success result, and
 * only a false one calls the supplied factory to build the failing result.
 */
using System;
using System.Linq.Expressions;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class TypedPredicateValidator : ICommandValidator
    {
        private readonly Func<bool> _validator;
        private readonly Func<ValidationResult> _resultCreator;

        public TypedPredicateValidator(Func<bool> validator, Func<ValidationResult> resultCreator)
        {
            _validator = validator;
            _resultCreator = resultCreator;
        }

        public ValidationResult Validate()
        {
            return _validator() ? new ValidationResult(true) : _resultCreator();
        }
    }
}
