/*
 * Wraps a runtime add element for the editor. It gives the element a configurable input count,
 * numeric-only types on its inputs and on the sum output, and a display name for each point. The
 * input count is a VisualParameter whose setter builds a ChangeInCountCommand and runs it only
 * when CanExecute succeeds. Datatype propagation goes through a MappedPoints built on first use,
 * which ties every input to the first output. DataTypeUpdated forwards to that mapping,
 * GetTypeRestrictingPointsFor queries it, and ValidateDatatype checks the linked inputs together
 * with the sum output when it is linked.
 */
namespace Dravevio.LogicController.Gui.Elements
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Dravevio.LogicController.Gui.Attributes;
	using Dravevio.LogicController.Gui.Extensions;
	using Dravevio.LogicController.Gui.Properties;
	using Dravevio.LogicController.Gui.UndoRedo;

	/// <summary>Represents an element of adding logical values.</summary>
	[ElementDescriptor(new Datatype[] { }, DefaultNameResourceLocation = "ElementText.AddElementName", ImageResourceLocation = "ElementText.AddElementImage")]
	[MetaInformation(Title = "MetaInfo.AddElementTitle", Author = "MetaInfo.AddElementAuthor", Description = "MetaInfo.AddElementDescription", LicenseAgreement = "MetaInfo.AddElementLicenseAgreement", Keywords = "MetaInfo.AddElementKeywords", Version = "1.0")]
	public class AddElement : RuntimeElement
	{
		#region Private Fields

		// Built on first use of MappedPoints, so the runtime context and the points already exist;
		// it keeps the array copy of Ins taken at that moment.
		private MappedPoints _inOutMapping;

		// Shared by every input and the sum output: the one, two and four byte integer widths, the
		// two float widths, and Any, which the mapping treats as not yet decided.
		private static readonly Datatype[] _allowedTypes = { Datatype.OneByteUnsigned, Datatype.TwoByteFloat, Datatype.FourByteUnsigned, Datatype.FourByteFloat, Datatype.TwoByteSigned, Datatype.FourByteSigned, Datatype.OneByteSigned, Datatype.TwoByteUnsigned, Datatype.Any };

		#endregion Private Fields

		#region Public Constructors

		// With no runtime given, a new Circuitry.AddElement with the same name is created; both
		// Create methods take this path.
		public AddElement(string name, Circuitry.AddElement runtime = null)
			: base(runtime ?? new Circuitry.AddElement(name))
		{
			// The getter counts only visible inputs, so hidden inputs do not add to the shown
			// count; the last argument is the runtime's input array length at construction.
			InCount = new VisualParameter<uint>(
				( ) => (uint) Ins.Count(i => i.IsVisible),
				newValue =>
				{
					// All Ins are handed to the command, hidden ones included, together with this
					// element and the requested count.
					var command = InCount.CommandCreator.CreateWithMessageBus<Commands.ChangeInCountCommand, IVisualRuntimeElement, uint, IEnumerable<IVisualInPoint>>(this, newValue, Ins);

					var validationResults = command.CanExecute();

					if (validationResults.Success)
					{
						command.Execute();
					}
					else
					{
						// A rejected count reaches whoever set the parameter as an
						// InvalidOperationException; nothing is changed in that case.
						throw new InvalidOperationException(Resources.SettingInputCountFailed);
					}
				},
				PropertyEditorText.InputCountText,
				this,
				true,
				PropertyEditorText.InputCountDescription,
				0,
				2,
				(uint) Runtime.Ins.Length);
		}

		#endregion Public Constructors

		#region Protected Methods

		protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
		{
			// Every input gets the same restricted type list, whatever its index.
			return new TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, _allowedTypes);
		}

		// Only the sum output at index 0 is restricted to the numeric types; any other output,
		// such as overflow, is a plain VisualOutPoint with no type list.
		protected override IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
		{
			// 0 index means this is sum out point which is restricted.
			if (index == 0)
			{
				return new TypeRestrictedVisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this, _allowedTypes);
			}

			return new VisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this);
		}

		// Index 0 maps to the sum name and every other index maps to the overflow name; the
		// default label coming first does not affect matching.
		protected override string OutPointNameProvider(int index)
		{
			switch (index)
			{
				default:
					return ElementText.AddElementOverflowPointName;

				case 0:
					return ElementText.AddElementSumPointName;
			}
		}
		#endregion Protected Methods

		#region Public Properties

		/// <summary>Returns the IVisualParameter that indicate the number of input points. </summary>
		public IVisualParameter<uint> InCount { get; set; }

		#endregion Public Properties

		#region Protected Methods

		// Builds a new element, with a new runtime, under the name the provider returns.
		protected override IVisualElement Create(Func<string> nameProvider)
		{
			return new AddElement(nameProvider());
		}


		// Index 0 is the augend; any other index formats the addend text with the raw index, so
		// the second input is formatted with 1 and the third with 2.
		protected override string InPointNameProvider(int index)
		{
			switch (index)
			{
				case 0:
					return ElementText.AddElementAugendPointName;

				default:
					return string.Format(ElementText.AddElementAddendPointName, index);
			}
		}

		protected override string InPointShortNameProvider(int index)
		{
			switch (index)
			{
				case 0:
					return ElementText.AddElementAugendPointShortName;

				default:
					return string.Format(ElementText.AddElementAddendPointShortName, index);
			}
		}

		protected override string OutPointShortNameProvider(int index)
		{
			switch (index)
			{
				default:
					return ElementText.AddElementOverflowPointShortName;

				case 0 :
					return ElementText.AddElementSumPointShortName;
			}
		}

		#endregion Protected Methods

		#region Public Methods

		// The name comes from Names.New over the layout's existing elements; the datatype argument
		// plays no part in the result.
		public static IVisualElement Create(Layout layout, Datatype datatype)
		{
			var name = Names.New<AddElement>(layout.Elements);

			return new AddElement(name);
		}

		# endregion Public Methods

		// Returns no inputs, so the inputs cannot be configured one by one; the count is
		// configured only through InCount.
		public override IEnumerable<IVisualInPoint> ConfigurableIns { get { return Enumerable.Empty<IVisualInPoint>(); } }

		// A new list is built on every read and holds only InCount.
		public override IEnumerable<IVisualParameter> ConfigurableParameters { get { return new List<IVisualParameter>() { InCount }; } }

		public IVisualOutPoint Out
		{
			// The sum point; First throws if the element has no outputs.
			get { return Outs.First(); }
		}

		public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
		{
			// Whatever input is given, the sum output is the point whose type follows it.
			return Outs.First();
		}

		public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
		{
			// Only the sum output gets an answer, namely the first input whose type is not Any, or
			// the first input if all are still Any; any other output gets null.
			if (point == Out)
			{
				var inPoint = Ins.FirstOrDefault(i => i.CurrentDataType != Datatype.Any);
				return inPoint ?? Ins.First();
			}
			return null;
		}

		public override void ValidateDatatype()
		{
			// Unlinked inputs are left out, so their defaulted types cannot raise a fault.
			var connectionPoints = Ins.Where(i => i.IsLinked).Cast<IVisualConnectionPoint>().ToList();

			// Output is also counted if connected.
			if (Outs.First().IsLinked)
			{
				connectionPoints.Add(Outs.First());
			}

			DatapointTypeFault = connectionPoints.ValidateDatatype(this);
		}

		public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
		{
			// Asking for any input or the sum output returns all inputs plus the output; any other
			// point gets an empty sequence.
			return MappedPoints.Points(forThis);
		}

		private MappedPoints MappedPoints
		{
			get
			{
				return _inOutMapping ?? (_inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Outs.First(), Ins.ToArray()));
			}
		}

		public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
		{
			// Forwards every type change; the mapping ignores points it does not hold and calls
			// that arrive while it is already updating.
			MappedPoints.UpdateFor(point);
		}
	}
}
