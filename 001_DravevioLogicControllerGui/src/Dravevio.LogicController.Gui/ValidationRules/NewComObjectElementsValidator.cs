/*
 * Checks whether adding elements of the given types would push a layout past its limits on
 * communication objects. Element instances, or a single type, are reduced to a sequence of types.
 * Validate first counts InElement and OutElement types against the active entries of
 * ComObjectManager, then WebInputElement and WebOutputElement types against WebComObjectManager.
 * It returns the first failure as a message result, or a success result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.ValidationRules
{
	public class NewComObjectElementsValidator : ICommandValidator
	{
		private readonly Layout _layout;
		private readonly IEnumerable<Type> _elements;

		public NewComObjectElementsValidator(Layout layout, IEnumerable<IVisualElement> elements)
		{
			_layout = layout;
			// Select is deferred, so each later count enumerates the passed elements again.
			_elements = elements.Select(element => element.GetType());
		}

		public NewComObjectElementsValidator(Layout layout, Type type)
		{
			_layout = layout;
			_elements = new[] { type };
		}

		public ValidationResult Validate()
		{
			var activeElementResult = ValidateActiveElements();
			if (activeElementResult != null) return activeElementResult;

			var activeWebElementResult = ValidateActiveWebElements();
			if (activeWebElementResult != null) return activeWebElementResult;

			return new ValidationResult(true);
		}

		private ValidationResult ValidateActiveElements()
		{
			var newActiveElementsCount = _elements.Count(e => e == typeof(InElement) || e == typeof(OutElement));
			var existingActiveElementsCount = _layout.Context.ComObjectManager.Active().Count();
			// Reaching the limit exactly is allowed: 3 active plus 2 new against a limit of 5
			// passes, while 3 new fails.
			if (existingActiveElementsCount + newActiveElementsCount > Statics.SupportedComObjects)
				return new MessageValidationResult(Properties.ErrorText.AllowedExternalElementsReached);
			return null;
		}

		private ValidationResult ValidateActiveWebElements()
		{
			var newActiveWebElementsCount = _elements.Count(e => e == typeof(WebInputElement) || e == typeof(WebOutputElement));
			var existingActiveWebElementsCount = _layout.Context.WebComObjectManager.Active().Count();
			if (existingActiveWebElementsCount + newActiveWebElementsCount > Statics.SupportedWebObjects)
				return new MessageValidationResult(Properties.ErrorText.AllowedWebElementsReached);			
			return null;
		}
	}
}
