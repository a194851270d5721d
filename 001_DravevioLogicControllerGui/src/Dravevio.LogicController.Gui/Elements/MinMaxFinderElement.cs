/*
 * Shows a runtime min/max finder in the editor. Its first input selects the function and the other
 * inputs supply values. The runtime holds the selector as a bool, and the two converters show it
 * as a MinMaxFinderFunction; it is the only configurable input. InCount reports the number of
 * visible value inputs and changes it through a command. MappedPoints, built on first use, links
 * the first output to the value inputs for type propagation and restriction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [MetaInformation(
        Title = "MetaInfo.MinMaxFinderElementTitle",
        Author = "MetaInfo.MinMaxFinderElementAuthor",
        Description = "MetaInfo.MinMaxFinderElementDescription",
        LicenseAgreement = "MetaInfo.MinMaxFinderElementLicenseAgreement",
        Keywords = "MetaInfo.MinMaxFinderElementKeywords",
        Version = "1.0")]
    [ElementDescriptor(ImageResourceLocation = "ElementText.MinMaxFinderElementImage", DefaultNameResourceLocation = "ElementText.MinMaxFinderElementName")]
    public class MinMaxFinderElement : RuntimeElement
    {
        /// <summary>
        /// Built on first access from the value inputs that exist at that moment, then kept.
        /// </summary>
        MappedPoints _inOutMapping;

        public MinMaxFinderElement(string name, Circuitry.MinMaxFinderElement runtime = null)
            : base(runtime ?? new Circuitry.MinMaxFinderElement(name))
        {
            // The getter counts only visible value inputs and leaves out the selector; the setter
            // routes the new count through a ChangeInCountCommand.
            InCount = new VisualParameter<uint>(() => (uint)Inputs.Count(i => i.IsVisible),
                newValue =>
                    {
                        var command = InCount.CommandCreator.CreateWithMessageBus<Commands.ChangeInCountCommand, IVisualRuntimeElement, uint, IEnumerable<IVisualInPoint>>(this, newValue, Inputs);
                        
                        // If CanExecute refuses, the command is not run and
                        // InvalidOperationException is thrown instead.
                        var execute = command.CanExecute();

                        if (execute.Success)
                            command.Execute();
                        else
                            throw new InvalidOperationException(Resources.SettingInputCountFailed);
                    }
                , PropertyEditorText.InputCountText, this, true, PropertyEditorText.InputCountDescription, 0, 2, 16);
        }

        public IVisualParameter<uint> InCount { get; set; }
        /// <summary>
        /// Every input except the selector Min.
        /// </summary>
        public IEnumerable<IVisualInPoint> Inputs => Ins.Except (new[] { Min });

        protected override string InPointDescriptionProvider(IInPoint point, int index)
        {
            if (index == 0)
                return ElementText.MinMaxFinderFunctionInPointDescriptionText;
            else
                return base.InPointDescriptionProvider (point, index);
        }
        
        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // Only the selector input converts between its runtime bool and the displayed
            // function.
            if (index == 0)
                return new Gui.Elements.VisualInPointWithDifferentDisplayValue(point, InPointNameProvider(index), InPointShortNameProvider(index), this, ConvertToDisplay, ConvertFromDisplay);
            else
                return base.CreateInPoint(point, index);
        }

        /// <summary>
        /// Display to runtime: Minimum gives true, while Maximum or null gives false. A non-null
        /// value that is not a MinMaxFinderFunction makes the cast throw.
        /// </summary>
        private object ConvertFromDisplay(object value)
        {
            return value != null && (MinMaxFinderFunction)value == MinMaxFinderFunction.Minimum;
        }
        /// <summary>
        /// Runtime to display: true gives Minimum, while false or null gives Maximum. So Minimum
        /// maps to true and back to Minimum.
        /// </summary>
        private object ConvertToDisplay(object value)
        {
            return value == null || !(bool) value ? MinMaxFinderFunction.Maximum : MinMaxFinderFunction.Minimum;
        }


        protected override string OutPointNameProvider(int index) => ElementText.MinMaxFinderElementOutPointName;

        protected override IVisualElement Create(Func<string> nameProvider) => new MinMaxFinderElement(nameProvider());

        /// <summary>
        /// The index is passed through unchanged, so the value inputs are numbered from 1 because
        /// the selector takes index 0.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            if (index == 0)
                return String.Format(ElementText.MinMaxFinderElementFunctionInPointName, index);
            else
                return String.Format(ElementText.MinMaxFinderElementInPointName, index);
        }

        protected override string InPointShortNameProvider(int index)
        {
            if (index == 0)
                return String.Format(ElementText.MinMaxFinderElementFunctionInPointShortName, index);
            else
                return String.Format(ElementText.MinMaxFinderElementInPointShortName, index);
        }

        protected override string OutPointShortNameProvider(int index) => ElementText.MinMaxFinderElementOutPointShortName;

        /// <summary>
        /// The datatype argument is ignored; the name comes from Names.New over the layout's
        /// elements.
        /// </summary>
        public static new IVisualElement Create(Layout layout, Datatype datatype)
        {
            var name = Names.New<MinMaxFinderElement>(layout.Elements);

            return new MinMaxFinderElement(name);
        }


        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints MappedPoints
        {
            get
            {
                if (_inOutMapping == null)
                {
                    // The first output is mapped against an array of the value inputs taken at
                    // this moment.
                    _inOutMapping = new Gui.Elements.MappedPoints(Runtime.Context.DatapointTypeManager, Outs.First(), Inputs.ToArray());
                }

                return _inOutMapping;
            }
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }


        public override void ValidateDatatype ()
        {
            // Only linked value inputs and linked outputs are checked; the selector and unlinked
            // points are left out.
            DatapointTypeFault = Inputs.Where (i => i.IsLinked).Cast <IVisualConnectionPoint>()
            .Concat (Outs.Where (o => o.IsLinked)).ValidateDatatype (this);
        }

        public IVisualInPoint Min => Ins.First();
        public override IEnumerable<IVisualInPoint> ConfigurableIns => new[] { Min };
    }
}
