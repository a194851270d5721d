/*
 * Passes only when at least one given item is an IVisualElement and, if a check is given, every
 * such element satisfies it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.ValidationRules
{
  public class AnyElementValidator : ICommandValidator
  {
    private readonly IEnumerable<IId> _elements;
    private readonly Predicate<IVisualElement> _check;

    public AnyElementValidator(IEnumerable<IId> elements, Predicate<IVisualElement> check = null)
    {
      // OfType is lazy, so the filter is applied to the source's contents at each Validate call.
      _elements = elements.OfType<IVisualElement>();
      _check = check;
    }

    public ValidationResult Validate()
    {
      return new ValidationResult(_elements.Any() && (_check == null || _elements.OfType<IVisualElement>().All(element => _check(element))));
    }
  }
}
