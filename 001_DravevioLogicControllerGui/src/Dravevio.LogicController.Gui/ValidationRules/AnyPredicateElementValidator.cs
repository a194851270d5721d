/*
 * Passes when the items are non-empty and at least one of them is an IVisualElement satisfying the
 * check; items of other kinds still count toward non-emptiness but never pass the check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.ValidationRules
{
  public class AnyPredicateElementValidator : ICommandValidator
  {
    private readonly IEnumerable<IId> _elements;
    private readonly Predicate<IVisualElement> _check;

    public AnyPredicateElementValidator(IEnumerable<IId> elements, Predicate<IVisualElement> check)
    {
      _elements = elements;
      _check = check;
    }

    public ValidationResult Validate()
    {
      return new ValidationResult(_elements.Any() && _elements.OfType<IVisualElement>().Any(element => _check(element)));
    }
  }
}
