/*
 * Wraps the circuitry multiplexer for the editor. Input 0 is a select input restricted to unsigned
 * types, and the remaining inputs are data inputs. The number of data inputs is exposed as an
 * editable parameter whose setter runs a ChangeInCountCommand. MappedPoints ties the first output
 * to the data inputs, leaving the select input out, so the data inputs and the output share a
 * datatype. ValidateDatatype checks the linked data inputs and outputs whose datatype is Any.
 */
namespace Dravevio.LogicController.Gui.Elements
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Gui.Attributes;
    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Extensions;
    using Dravevio.LogicController.Gui.Properties;
    using Dravevio.LogicController.Gui.UndoRedo;
    using Id = Dravevio.LogicController.Circuitry.Id;

    [ElementDescriptor(Datatype.Any, DefaultNameResourceLocation = "ElementText.MultiplexerElementName", ImageResourceLocation = "ElementText.MultiplexerElementImage")]
    [MetaInformation(
        Title = "MetaInfo.MultiplexerElementTitle",
        Author = "MetaInfo.MultiplexerElementAuthor",
        Description = "MetaInfo.MultiplexerElementDescription",
        LicenseAgreement = "MetaInfo.MultiplexerElementLicenseAgreement",
        Keywords = "MetaInfo.MultiplexerElementKeywords",
        Version = "1.0")]
    public class MultiplexerElement : RuntimeElement
    {
        private MappedPoints _inOutMapping;
        /// <summary>
        /// Only unsigned integer types (or Any) are allowed, and only on the select input.
        /// </summary>
        private static readonly Datatype[] _allowedTypes = new[]
        {
            Datatype.FourByteUnsigned,
            Datatype.OneByteUnsigned,
            Datatype.TwoByteUnsigned,
            Datatype.Any
        };

        public MultiplexerElement(string name, Circuitry.MultiplexerElement runtime = null)
            : base(runtime ?? new Circuitry.MultiplexerElement(name, default(Id)))
        {
            // The getter counts the visible data inputs, not all inputs. The setter builds a
            // ChangeInCountCommand for this element and its current data inputs, runs it only if
            // CanExecute succeeds, and otherwise throws InvalidOperationException. The value range
            // is 2 to 16.
            InCount = new VisualParameter<uint>(
                () => (uint)Inputs.Count(i => i.IsVisible),
                newValue =>
                {
                    var command = InCount.CommandCreator.CreateWithMessageBus<ChangeInCountCommand, IVisualRuntimeElement, uint, IEnumerable<IVisualInPoint>>(this, newValue, Inputs);
                    var result = command.CanExecute();

                    if (result.Success)
                    {
                        command.Execute();
                        return;
                    }

                    throw new InvalidOperationException(Properties.Resources.SettingInputCountFailed);
                },
                PropertyEditorText.InputCountText,
                this,
                isVisible: true,
                description: PropertyEditorText.InputCountDescription,
                defaultValue: 0,
                minValue: 2,
                maxValue: 16);
        }

        public VisualParameter<uint> InCount { get; set; }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // Index 0 is the select input; every other index gets the base point type.
            return index == 0 ?
                (IVisualInPoint)new TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, _allowedTypes) :
                base.CreateInPoint(point, index);
        }

        public override IEnumerable<IVisualInPoint> ConfigurableIns
        {
            // Only the select input is offered as configurable.
            get { return new[] { Select }; }
        }

        public IEnumerable<IVisualInPoint> Inputs
        {
            get
            {
                // A fresh list built on each access, with every input except the select input.
                return Ins.Except(new[] { Select }).ToList();
            }
        }

        protected override string OutPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.MultiplexerElementOutPointName;

                default:
                    return ElementText.MultiplexerElementErrorOutPointName;
            }
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new MultiplexerElement(nameProvider(), null);
        }

        protected override string InPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return string.Format(ElementText.MultiplexerElementSelectInPointName, index);

                default:
                    // Data inputs are numbered from 0 in their names, so input index 1 shows as 0
                    // and index 3 as 2.
                    return string.Format(ElementText.MultiplexerElementInPointName, index - 1);
            }
        }

        protected override string InPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return string.Format(ElementText.MultiplexerElementSelectInPointShortName, index);

                default:
                    return string.Format(ElementText.MultiplexerElementInPointShortName, index - 1);
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.MultiplexerElementOutPointShortName;

                default:
                    return ElementText.MultiplexerElemenErrorOutPointShortName;
            }
        }

        public IVisualInPoint Select
        {
            get { return Ins.First(); }
        }

        public static IVisualElement Create(Gui.Layout layout, Datatype a)
        {
            return new MultiplexerElement(Names.New<MultiplexerElement>(layout.Elements));
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints MappedPoints
        {
            get
            {
                // Inputs.ToArray() is captured on the first access, so the mapping keeps the data
                // inputs that existed at that moment.
                return _inOutMapping ?? (_inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Outs.First(), Inputs.ToArray()));
            }
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }

        public override void ValidateDatatype()
        {
            // Takes the data inputs and all outputs, error output included. It keeps only those
            // that are linked and whose DataType is Any, then validates them together with the
            // shared extension.
            DatapointTypeFault = Inputs
                .Cast<IVisualConnectionPoint>()
                .Concat(Outs)
                .Where(p => p.DataType == Datatype.Any && p.IsLinked)
                .ValidateDatatype(this);
        }
    }
}
