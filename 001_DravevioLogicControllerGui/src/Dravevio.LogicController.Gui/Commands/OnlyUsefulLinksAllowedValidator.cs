/*
 * Rejects a link between two connection points when their elements' runtime types form a forbidden
 * pair: an out marker with an in marker, or a GUI out element with a GUI in element. Any other
 * combination passes with a plain success result. A rejection carries a reason code and a message
 * quoting both element names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Gui.Commands
{
	public class OnlyUsefulLinksAllowedValidator : ICommandValidator
	{
		private readonly IVisualConnectionPoint _source;
		private readonly IVisualConnectionPoint _target;

		public OnlyUsefulLinksAllowedValidator(IVisualConnectionPoint source, IVisualConnectionPoint target)
		{
			_source = source;
			_target = target;
		}

		/// <summary>
		/// A static list shared by every validator instance.
		/// </summary>
		private static readonly List<NotDirectLinkable> _notLinkables = new List<NotDirectLinkable>
		                                                                {
		                                                                	new NotDirectLinkable(typeof (OutMarkerElement),
		                                                                	                      typeof (InMarkerElement)),
		                                                                	new NotDirectLinkable(typeof (GuiOutElement),
		                                                                	                      typeof (GuiInElement))
		                                                                };

		private class NotDirectLinkable
		{
			private readonly Type _one;
			private readonly Type _other;

			public NotDirectLinkable(Type one, Type other)
			{
				_one = one;
				_other = other;
			}

			/// <summary>
			/// A pair matches in either direction, and also when both types are the same member of
			/// the pair. For example, IsMatch(OutMarkerElement, OutMarkerElement) is true.
			/// </summary>
			public bool IsMatch(Type thisOne, Type shouldBeLinkedWithThisOne)
			{
				return (thisOne == _one || thisOne == _other) && (shouldBeLinkedWithThisOne == _one || shouldBeLinkedWithThisOne == _other);
			}
		}

		public ValidationResult Validate()
		{
			// GetType and the == comparison use exact runtime types, so a subclass of a listed
			// type does not match.
			if (_notLinkables.Any(linkable => linkable.IsMatch(_source.Element.GetType(), _target.Element.GetType())))
			{
				return new LinkValidationResult(LinkValidationResult.Reasons.TypesCannotBeLinkedDirectly,
				                                string.Format(ErrorText.TypesCannotBeLinkedDirectly,
				                                              _source.Element.Name.Quote(),
				                                              _target.Element.Name.Quote()));
			}

			return new ValidationResult(true);
		}
	}
}
