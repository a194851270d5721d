/*
 * Editor element for a circuitry multiplexer: the first in point is Select, limited to the
 * unsigned datatypes and Any, and the remaining in points are data inputs. The input count
 * parameter reads the visible data inputs and writes through a ChangeInCountCommand from the
 * command creator. Type restrictions between the data inputs and the first out come from a
 * MappedPoints object built on first use and kept in _inOutMapping; datatype updates go through
 * it, and datatype validation looks at the linked data inputs and outs.
 */
namespace Dravevio.LogicController.Gui.Elements
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dravevio.LogicController.Gui.Attributes;
    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Extensions;
    using Dravevio.LogicController.Gui.Properties;

    [ElementDescriptor(Datatype.Any, DefaultNameResourceLocation = "ElementText.SimpleMultiplexerElementName", ImageResourceLocation = "ElementText.MultiplexerElementImage")]
    [MetaInformation(
        Title = "MetaInfo.SimpleMultiplexerElementTitle",
        Author = "MetaInfo.SimpleMultiplexerElementAuthor",
        Description = "MetaInfo.SimpleMultiplexerElementDescription",
        LicenseAgreement = "MetaInfo.SimpleMultiplexerElementLicenseAgreement",
        Keywords = "MetaInfo.SimpleMultiplexerElementKeywords",
        Version = "1.0")]
    public class SimpleMultiplexerElement : RuntimeElement
    {
        /// <summary>
        /// Filled by MappedPoints on first access and not rebuilt here, so it holds the first out
        /// and the data inputs as they were at that moment.
        /// </summary>
        private MappedPoints _inOutMapping;
        private static readonly Datatype[] _allowedTypes = { Datatype.FourByteUnsigned, Datatype.OneByteUnsigned, Datatype.TwoByteUnsigned, Datatype.Any };

        public SimpleMultiplexerElement(string name, Circuitry.SimpleMultiplexerElement runtime = null)
            : base(runtime ?? new Circuitry.SimpleMultiplexerElement(name))
        {
            // The getter counts only visible data inputs, so the select point and hidden inputs
            // are left out.
            InCount = new VisualParameter<uint>(
                () => (uint)Inputs.Count(i => i.IsVisible),
                newValue =>
                {
                    var command = InCount.CommandCreator.CreateWithMessageBus<ChangeInCountCommand, IVisualRuntimeElement, uint, IEnumerable<IVisualInPoint>>(this, newValue, Inputs);
                    // A refused command is not executed; the setter throws instead.
                    if (!command.CanExecute().Success)
                    {
                        throw new InvalidOperationException(Resources.SettingInputCountFailed);
                    }
                    command.Execute();
                },
                PropertyEditorText.InputCountText, this, true, PropertyEditorText.InputCountDescription, 0, 2, 16);
            SendTrigger = new VisualCircuityParameter<bool>(TypedRuntime<Circuitry.SimpleMultiplexerElement>().SendTrigger, ElementText.SimpleMultiplexerElementSendTriggerName,
                true, ElementText.SimpleMultiplexerElementSendTriggerDescription, false, true, this);
        }

        public VisualParameter<uint> InCount { get; set; }

        public IVisualParameter<bool> SendTrigger { get; set; }

        public IVisualInPoint Select
        {
            get { return Ins.First(); }
        }

        public IEnumerable<IVisualInPoint> Inputs
        {
            // Except removes the select point and builds a fresh list on every read; index 1 of
            // Ins is data input 0.
            get { return Ins.Except(new[] { Select }).ToList(); }
        }

        public override IEnumerable<IVisualInPoint> ConfigurableIns
        {
            // Only the select point is offered as configurable.
            get { return new[] { Select }; }
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // Only index 0, the select point, is limited to _allowedTypes.
            return index == 0
                ? new TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, _allowedTypes)
                : base.CreateInPoint(point, index);
        }

        protected override string InPointNameProvider(int index)
        {
            // Data inputs are numbered from zero: in point 3 is formatted with 2.
            return index == 0 ? ElementText.SimpleMultiplexerElementSelectPointName : string.Format(ElementText.SimpleMultiplexerElementInPointName, index - 1);
        }

        protected override string InPointShortNameProvider(int index)
        {
            return index == 0 ? ElementText.SimpleMultiplexerElementSelectPointShortName : string.Format(ElementText.SimpleMultiplexerElementInPointShortName, index - 1);
        }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.SimpleMultiplexerElementOutPointName;
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.SimpleMultiplexerElementOutPointShortName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new SimpleMultiplexerElement(nameProvider());
        }

        public static IVisualElement Create(Gui.Layout layout, Datatype a)
        {
            // The datatype argument is not passed on; the name comes from Names.New over the
            // layout's elements.
            return new SimpleMultiplexerElement(Names.New<SimpleMultiplexerElement>(layout.Elements));
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints MappedPoints
        {
            get { return _inOutMapping ?? (_inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Outs.First(), Inputs.ToArray())); }
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }

        public override void ValidateDatatype()
        {
            // The select point is left out because Inputs excludes it; only linked points are
            // checked, and the result goes to DatapointTypeFault.
            DatapointTypeFault = Inputs.Cast<IVisualConnectionPoint>().Concat(Outs).Where(p => p.IsLinked).ValidateDatatype(this);
        }
    }
}
