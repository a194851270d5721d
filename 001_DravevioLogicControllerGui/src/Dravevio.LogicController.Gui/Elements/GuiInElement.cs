/*
 * Wraps a runtime GUI input element as an editable visual element whose out points all share one
 * name and whose in points have empty names. The constructor reuses a supplied runtime or builds
 * one with the given datatype. It then exposes three parameters: two description texts held in
 * this object and a byte index held in the runtime. The same three parameters are reported for
 * configuration and for persistence. Clone copies their values after the base clone is made,
 * because the factory Create passes on only the name and datatype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [MetaInformation(Title = "MetaInfo.GuiInElementTitle", Author = "MetaInfo.GuiInElementAuthor", Description = "MetaInfo.GuiInElementDescription", LicenseAgreement = "MetaInfo.GuiInElementLicenseAgreement", Keywords = "MetaInfo.GuiInElementKeywords", Version = "1.0")]
    [ElementDescriptor(Datatypes.Trigger, DefaultNameResourceLocation = "ElementText.GuiInElementName", ImageResourceLocation = "ElementText.GuiInElementImage")]
    public class GuiInElement : RuntimeElement, IPersistableVisualParameters
    {
        /// <summary>
        /// Backing store for ShortDescription, read and written only through the lambdas handed to
        /// its VisualParameter; it starts at the same resource text that the parameter uses as its
        /// default.
        /// </summary>
        private string _shortDescription = ElementText.GuiInElementDefaulShortDescription;

        private string _longDescription = ElementText.GuiInElementDefaulLongDescription;



        public GuiInElement(string name, Circuitry.GuiInElement runtime = null, Datatype datatype = Datatypes.Default)
            : base(runtime ?? new Circuitry.GuiInElement(name, datatype: datatype))
        {
            ShortDescription =
                new VisualParameter<string>(
                    () => _shortDescription,
                    description => { _shortDescription = description; },
                    ElementText.GuiInElementShortDescriptionParameterName,
                    this,
                    description: ElementText.GuiInElementShortDescriptionParameterDescription,
                    defaultValue: ElementText.GuiInElementDefaulShortDescription);
            LongDescription =
                new VisualParameter<string>(
                    () => _longDescription,
                    description => { _longDescription = description; },
                    ElementText.GuiInElementLongDescriptionParameterName,
                    this,
                    description: ElementText.GuiInElementLongDescriptionParameterDescription,
                    defaultValue: ElementText.GuiInElementDefaulLongDescription);
            // Unlike the descriptions, the index lives in the runtime element, so this parameter
            // wraps the runtime's Index directly; min and max cover the full byte range 0 to 255.
            Index = new VisualCircuityParameter<byte>(TypedRuntime<Circuitry.GuiInElement>().Index,
                ElementText.GuiInElementIndexParameterName,
                description: ElementText.GuiInElementIndexParameterDescription,
                min: byte.MinValue,
                max: byte.MaxValue,
                element: this);
        }

        
        public IVisualParameter ShortDescription { get; private set; }

        public IVisualParameter LongDescription { get; private set; }

        public IVisualParameter Index { get; private set; }



        /// <summary>
        /// Every out point gets the same name, whatever the index.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            return ElementText.GuiInElementOutPointName;
        }

        /// <summary>
        /// Carries over the runtime's current datatype but not the descriptions or the index; Clone
        /// copies those afterwards.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new GuiInElement(nameProvider(), datatype: TypedRuntime<Circuitry.GuiInElement>().DataType);
        }

        protected override string InPointNameProvider(int index)
        {
            return string.Empty;
        }

        protected override string InPointShortNameProvider(int index)
        {
            return string.Empty;
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.GuiInElementOutPointShortName;
        }

        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            // The name is derived from the elements already in the layout, and the chosen datatype
            // is passed to the new runtime.
            return new GuiInElement(Names.New<GuiInElement>(layout.Elements), datatype: datatype);
        }

        /// <summary>
        /// Builds a new list on each read, in the order short description, long description, index.
        /// </summary>
        public override IEnumerable<IVisualParameter> ConfigurableParameters { get { return new List<IVisualParameter> { ShortDescription, LongDescription, Index }; } }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        /// <summary>
        /// Datatype changes on a point are not passed on to any other point by this element.
        /// </summary>
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
        }

        /// <summary>
        /// Assumes the runtime created at least one out point; with none, reading Outs[0] throws.
        /// </summary>
        public IVisualOutPoint Out { get { return Outs[0]; } }



        public IEnumerable<IVisualParameter> PersistableParameters { get { return new[] { ShortDescription,LongDescription, Index }; } }

        public override IVisualElement Clone(Func<string> nameProvider)
        {
            // The cast assumes the base clone is a GuiInElement; any other type throws
            // InvalidCastException. The values are then written through the clone's own setters,
            // so the clone's description fields and its runtime's index receive them.
            var clone = (GuiInElement)base.Clone(nameProvider);
            clone.ShortDescription.Value = ShortDescription.Value;
            clone.LongDescription.Value = LongDescription.Value;
            clone.Index.Value = Index.Value;

            return clone;
        }
    }
}
