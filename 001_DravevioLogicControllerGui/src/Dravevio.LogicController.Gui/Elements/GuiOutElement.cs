/*
 * Wraps a runtime GUI output element as a visual element whose in points all share one name and
 * whose out points have empty names. A supplied runtime is reused or one is created with the given
 * datatype. Two description texts are kept in local fields behind getter and setter lambdas, and
 * the runtime's byte index is exposed as a parameter limited to 0 to 255. Datatype updates,
 * type-restricting points and datatype validation are all no-ops here. Clone copies the three
 * parameter values onto the newly created element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [MetaInformation(Title = "MetaInfo.GuiOutElementTitle", Author = "MetaInfo.GuiOutElementAuthor", Description = "MetaInfo.GuiOutElementDescription", LicenseAgreement = "MetaInfo.GuiOutElementLicenseAgreement", Keywords = "MetaInfo.GuiOutElementKeywords", Version = "1.0")]
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.GuiOutElementName", ImageResourceLocation = "ElementText.GuiOutElementImage")]
    public class GuiOutElement : RuntimeElement, IPersistableVisualParameters
    {
        /// <summary>
        /// Held in this object rather than in the runtime; only the ShortDescription parameter's
        /// lambdas read or write it.
        /// </summary>
        private string _shortDescription = ElementText.GuiOutElementDefaulShortDescription;

        private string _longDescription = ElementText.GuiOutElementDefaulLongDescription;



        public GuiOutElement(string name, Circuitry.GuiOutElement runtime = null, Datatype datatype = Datatypes.Default)
            : base(runtime ?? new Circuitry.GuiOutElement(name, datatype: datatype))
        {
            ShortDescription =
                new VisualParameter<string>(
                    () => _shortDescription,
                    description => { _shortDescription = description; },
                    ElementText.GuiOutElementShortDescriptionParameterName,
                    this,
                    description: ElementText.GuiOutElementShortDescriptionParameterDescription,
                    defaultValue: ElementText.GuiOutElementDefaulShortDescription);
            LongDescription =
                new VisualParameter<string>(
                    () => _longDescription,
                    description => { _longDescription = description; },
                    ElementText.GuiOutElementLongDescriptionParameterName,
                    this,
                    description: ElementText.GuiOutElementLongDescriptionParameterDescription,
                    defaultValue: ElementText.GuiOutElementDefaulLongDescription);
            // The index is read and written on the runtime element itself, so its value follows
            // the runtime rather than a local field.
            Index = new VisualCircuityParameter<byte>(TypedRuntime<Circuitry.GuiOutElement>().Index,
                ElementText.GuiInElementIndexParameterName,
                description: ElementText.GuiInElementIndexParameterDescription,
                min: byte.MinValue,
                max: byte.MaxValue,
                element: this);
        }

        public IVisualParameter ShortDescription { get; private set; }

        public IVisualParameter LongDescription { get; private set; }

        public IVisualParameter Index { get; private set; }

        protected override string OutPointNameProvider(int index)
        {
            return string.Empty;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // Keeps the runtime's current datatype; the descriptions and index are copied
            // separately in Clone.
            return new GuiOutElement(nameProvider(), datatype: TypedRuntime<Circuitry.GuiOutElement>().DataType);
        }

        protected override string InPointNameProvider(int index)
        {
            return ElementText.GuiOutElementInPointName;
        }

        protected override string InPointShortNameProvider(int index)
        {
            return ElementText.GuiOutElementInPointShortName;
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return string.Empty;
        }

        /// <summary>
        /// Assumes at least one in point exists; with an empty Ins list, reading Ins[0] throws.
        /// </summary>
        public IVisualInPoint In { get { return Ins[0]; } }

        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            // The name is derived from the elements already in the layout, and the datatype is
            // passed to the new runtime.
            return new GuiOutElement(Names.New<GuiOutElement>(layout.Elements), datatype: datatype);
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {

        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        /// <summary>
        /// Empty override, so no datatype check runs for this element and DatapointTypeFault is
        /// never set here.
        /// </summary>
        public override void ValidateDatatype()
        {
        }

        public override IVisualElement Clone(Func<string> nameProvider)
        {
            // The cast assumes the base clone is a GuiOutElement, otherwise InvalidCastException
            // is thrown. Writing through the clone's parameters updates the clone's own fields and
            // its runtime's index.
            var clone = (GuiOutElement)base.Clone(nameProvider);
            clone.ShortDescription.Value = ShortDescription.Value;
            clone.LongDescription.Value = LongDescription.Value;
            clone.Index.Value = Index.Value;

            return clone;
        }

        /// <summary>
        /// Returns a fresh array on every read, listing the same three parameters that Clone
        /// copies.
        /// </summary>
        public IEnumerable<IVisualParameter> PersistableParameters { get { return new[] { ShortDescription, LongDescription, Index }; } }
    }
}
