/*
 * Checks whether a selection of diagram items may form a composite block. Validate runs three
 * checks in order and stops at the first failure, returning a message result that quotes the
 * offending elements. The checks are links reaching unselected elements, elements whose visible
 * inputs are all unlinked, and elements whose outputs are all unlinked. If all three pass, it
 * returns a passing result.
 */
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Commands
{
	public class CompositeFunctionBlockLinkageValidator : ICommandValidator
	{
		private readonly Dictionary<Id, IObject> _items;

		public CompositeFunctionBlockLinkageValidator(List<IObject> items)
		{
			// ToDictionary throws if two items share an Id, so each item must have a unique Id.
			_items = items.ToDictionary(o => o.Id);
		}

		public ValidationResult Validate()
		{
			var linkedOutside = GetElementsLinkedOutside();
			if (linkedOutside.Any())
				return new MessageValidationResult(
                    ErrorText.LinksToUnselectedElementsNotAllowedInCompositeBlocks,
					linkedOutside.Distinct().Quote());

			// The Any() guard skips elements with no visible inputs, and a single linked input is
			// enough to pass.
			var withAllInsUnlinked = _items.Values.OfType<IVisualRuntimeElement>()
				.Where(ele => ele.VisibleIns.Any() && !ele.VisibleIns.Any(point => point.IsLinked)).ToList();

			if (withAllInsUnlinked.Any())
				return new MessageValidationResult(
                    ErrorText.ElementsWithUnlinkedInsNotAllowedInCompositeBlocks,
					withAllInsUnlinked.Distinct().Quote());

			var withAllOutsUnlinked = _items.Values.OfType<IVisualRuntimeElement>()
				.Where(ele => ele.Outs.Any() && !ele.Outs.Any(point => point.IsLinked)).ToList();

			if (withAllOutsUnlinked.Any())
				return new MessageValidationResult(
                    ErrorText.ElementsWithUnlinkedOutsNotAllowedInCompositeBlocks,
					withAllOutsUnlinked.Distinct().Quote());

			return new ValidationResult(true);
		}

		private List<IVisualRuntimeElement> GetElementsLinkedOutside()
		{
			// A link crosses the selection boundary when either endpoint's element is not among
			// the selected items.
			var linksConnectedToUnselected = _items.Values.OfType<IVisualLink>()
				.Where(link => !_items.ContainsKey(link.InPoint.ElementId) || !_items.ContainsKey(link.OutPoint.ElementId))
				.ToList();
			if (linksConnectedToUnselected.Any())
			{
				// When the input end lies outside, the element on the output end is reported, and
				// the next query does the reverse.
				var outputsOutside = linksConnectedToUnselected
					.Where(link => !_items.ContainsKey(link.InPoint.ElementId))
					.Select(link => link.OutPoint.Element);

				var inputsOutside = linksConnectedToUnselected
					.Where(link => !_items.ContainsKey(link.OutPoint.ElementId))
					.Select(link => link.InPoint.Element);

				// An element with several crossing links appears repeatedly, which is why Validate
				// applies Distinct before quoting.
				return outputsOutside.Concat(inputsOutside).ToList();
			}

			return new List<IVisualRuntimeElement>();
		}
	}
}
