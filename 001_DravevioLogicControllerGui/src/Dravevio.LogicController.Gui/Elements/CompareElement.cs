/*
 * Base for compare elements whose first two inputs are exposed as In1 and In2. Datatype changes
 * are handled by an InPointDatatypeMapper that is created on the first DataTypeUpdated call and
 * then reused. No point restricts another through this element, and validation covers only the
 * linked inputs.
 */
namespace Dravevio.LogicController.Gui.Elements
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	using Dravevio.LogicController.Extensions;
	using Dravevio.LogicController.Gui.Extensions;
	using Dravevio.LogicController.Gui.Properties;

	/// <summary>Representing a compare element.</summary>
	public abstract class CompareElement : RuntimeElement
	{
		#region Private Fields

		private InPointDatatypeMapper _inDatatypeMapper;

		#endregion Private Fields

		protected CompareElement(IElement runtime)
			: base(runtime)
		{
		}

		#region Public Properties

		/// <summary>Returns the IVisualInPoint that represents the first inPoint of the compare element.</summary>
		public IVisualInPoint In1
		{
			// Throws if the element has no inputs; In2 likewise needs at least two.
			get { return Ins[0]; }
		}

		public override IVisualElement Clone(Func<string> nameProvider)
		{
			return base.Clone(nameProvider);
		}

		/// <summary>Returns the IVisualInPoint that represents the second inPoint of the compare element.</summary>
		public IVisualInPoint In2
		{
			get { return Ins[1]; }
		}

		#endregion Public Properties

		#region Protected Methods

		protected override string InPointDescriptionProvider(IInPoint point, int index)
		{
			// Only the second input gets its own description; every other index uses the base
			// text.
			if (index == 1)
			{
				return ElementText.CompareElementInPoint2DescriptionText;
			}

			return base.InPointDescriptionProvider(point, index);
		}

		public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
		{
			// Created lazily with the array copy of Ins taken at that moment, after the runtime
			// context exists.
			if (_inDatatypeMapper == null)
			{
				_inDatatypeMapper = new InPointDatatypeMapper(Runtime.Context.DatapointTypeManager, Ins.ToArray());
			}
			_inDatatypeMapper.UpdateIns();
		}

		public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
		{
			// The inputs are not reported as restricting each other, and neither is the output.
			return Enumerable.Empty<IVisualConnectionPoint>();
		}

		public override void ValidateDatatype()
		{
			// Only linked inputs are checked, so unconnected ones never cause a fault.
			DatapointTypeFault = Ins.Where(i => i.IsLinked).ValidateDatatype(this);
		}

		#endregion Protected Methods
	}
}
