/*
 * Base for runtime elements with a variable number of inputs. The input count is exposed as a
 * single VisualParameter, and its setter runs a ChangeInCountCommand, throwing when validation
 * fails.
 */
namespace Dravevio.LogicController.Gui.Elements
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Dravevio.LogicController.Gui.Commands;
	using Dravevio.LogicController.Gui.Extensions;
	using Dravevio.LogicController.Gui.Properties;
	using Dravevio.LogicController.Gui.UndoRedo;

	/// <summary>A class that represents a runtime element that is and-able.</summary>
	public abstract class LogicElement : RuntimeElement
	{
		#region Protected Constructors

		protected LogicElement(IElement runtime)
			: base(runtime)
		{
			// The count reads visible inputs only, and the last argument is
			// Circuitry.LogicElement.MaxInCount, not the current input array length.
			InCount = new VisualParameter<uint>(
				( ) => (uint) Ins.Count(i => i.IsVisible),
				newValue =>
				{
					// The command receives this element, the new count and every input, including
					// hidden ones.
					var command = InCount.CommandCreator.CreateWithMessageBus<ChangeInCountCommand, IVisualRuntimeElement, uint, IEnumerable<IVisualInPoint>>(this, newValue, Ins);

					var validationResults = command.CanExecute();

					if (validationResults.Success)
					{
						command.Execute();
					}
					else
					{
                        // Failure of CanExecute becomes an InvalidOperationException at the caller
                        // that set the count.
                        throw new InvalidOperationException(Resources.SettingInputCountFailed);
					}
				},
				PropertyEditorText.InputCountText,
				this,
				true,
				PropertyEditorText.InputCountDescription,
				0,
				2,
				Circuitry.LogicElement.MaxInCount);
		}

		#endregion Protected Constructors

		#region Public Properties

		/// <summary>Returns the IVisualParameter that indicate the number of input points. </summary>
		public IVisualParameter<uint> InCount { get; set; }

		/// <summary>
		/// No single input is configurable; the number of inputs is configurable through InCount.
		/// </summary>
		public override IEnumerable<IVisualInPoint> ConfigurableIns { get { return Enumerable.Empty<IVisualInPoint>(); } }

		/// <summary>
		/// A fresh list containing only InCount is created on each read.
		/// </summary>
		public override IEnumerable<IVisualParameter> ConfigurableParameters { get { return new List<IVisualParameter>() { InCount }; } }

		#endregion Public Properties
	}
}
