using System;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using System.ComponentModel;
using Id = Dravevio.LogicController.Circuitry.Id;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// definiert die gui anzeige bzw. die eigenschaften des "kleiner als" bausteins.
    /// </summary>
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.LowerThanElementName", ImageResourceLocation = "ElementText.LowerThanElementImage")]
    [MetaInformation(Title = "MetaInfo.LowerThanElementTitle", Author = "MetaInfo.LowerThanElementAuthor", Description = "MetaInfo.LowerThanElementDescription", LicenseAgreement = "MetaInfo.LowerThanElementLicenseAgreement", Keywords = "MetaInfo.LowerThanElementKeywords", Version = "1.0")]
    public class LowerThanElement : CompareElement
    {
        /// <summary>
        /// When a runtime is passed, the name argument is not used. The name only applies when a
        /// new runtime element has to be created.
        /// </summary>
        public LowerThanElement(string name, Circuitry.LowerThanElement runtime = null)
            : base(runtime ?? new Circuitry.LowerThanElement(name))
        {
        }

        /// <summary>
        /// liefert eine ausgangsnamen output.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            return ElementText.LowerThanElementOutPointName;
        }

        /// <summary>
        /// liefert eine Lower Than instanz.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new LowerThanElement(nameProvider());
        }

        /// <summary>
        /// liefert die eingangsbaustiene input 1. und input 2.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            // The index is shifted by one for display, so input 0 is shown as 1 and input 1 as 2.
            return string.Format(ElementText.LowerThanElementInPointName, index + 1);
        }

        /// <summary>
        /// liefert die eingangsbaustiene in 1 und in 2.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            // Uses the same one-based numbering as the long name.
            return string.Format(ElementText.LowerThanElementInPointShortName, index + 1);
        }

        /// <summary>
        /// liefert die ausgangsname o.
        /// </summary>
        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.LowerThanElementOutPointShortName;
        }

        /// <summary>
        /// erzeugt einen neuen Lower Than element baustein
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            // The datatype argument is ignored. The new name is unique among the layout's existing
            // elements as chosen by Names.New.
            return new LowerThanElement(Names.New<LowerThanElement>(layout.Elements));
        }
    }

    /// <summary>
    /// definiert die gui anzeige bzw. die eigenschaften des "größer als" bausteins.
    /// </summary>
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.GreaterThanElementName", ImageResourceLocation = "ElementText.GreaterThanElementImage")]
    [MetaInformation(Title = "MetaInfo.GreaterThanElementTitle", Author = "MetaInfo.GreaterThanElementAuthor", Description = "MetaInfo.GreaterThanElementDescription", LicenseAgreement = "MetaInfo.GreaterThanElementLicenseAgreement", Keywords = "MetaInfo.GreaterThanElementKeywords", Version = "1.0")]
    public class GreaterThanElement : CompareElement
    {

        /// <summary>
        /// A supplied runtime takes precedence, and then the name argument has no effect.
        /// </summary>
        public GreaterThanElement(string name, Circuitry.GreaterThanElement runtime = null)
            : base(runtime ?? new Circuitry.GreaterThanElement(name))
        {
        }

        /// <summary>
        /// liefert eine ausgangsnamen output.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            return ElementText.GreaterThanElementOutPointName;
        }

        /// <summary>
        /// liefert eine Greater Than instanz.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // Used by Clone. The new element always gets a fresh runtime rather than sharing this
            // one.
            return new GreaterThanElement(nameProvider());
        }

        /// <summary>
        /// liefert die eingangsbaustiene input 1. und input 2.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            // The display number is index + 1, so the two inputs read 1 and 2.
            return string.Format(ElementText.GreaterThanElementInPointName, index + 1);
        }

        /// <summary>
        /// liefert die eingangsbaustiene in 1 und in 2.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            // Short names follow the same one-based numbering as the long names.
            return string.Format(ElementText.GreaterThanElementInPointShortName, index + 1);
        }

        /// <summary>
        /// liefert die ausgangsname o
        /// </summary>
        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.GreaterThanElementOutPointShortName;
        }

        /// <summary>
        /// erzeugt einen neuen Greater Than element baustein
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            // The datatype argument is ignored. Only the layout is used, to pick a name not yet
            // taken.
            return new GreaterThanElement(Names.New<GreaterThanElement>(layout.Elements));
        }
    }

    /// <summary>
    /// definiert die gui anzeige bzw. die eigenschaften des "kleiner gleich wie" bausteins.
    /// </summary>
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.LowerEqualElementName", ImageResourceLocation = "ElementText.LowerEqualElementImage")]
    [MetaInformation(Title = "MetaInfo.LowerEqualElementTitle", Author = "MetaInfo.LowerEqualElementAuthor", Description = "MetaInfo.LowerEqualElementDescription", LicenseAgreement = "MetaInfo.LowerEqualElementLicenseAgreement", Keywords = "MetaInfo.LowerEqualElementKeywords", Version = "1.0")]
    public class LowerEqualElement : CompareElement
    {

        /// <summary>
        /// The name is only used when no runtime is passed in. Otherwise the runtime's own element
        /// is used.
        /// </summary>
        public LowerEqualElement(string name, Circuitry.LowerEqualElement runtime = null)
            : base(runtime ?? new Circuitry.LowerEqualElement(name))
        {
        }

        /// <summary>
        /// liefert eine ausgangsnamen output.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            return ElementText.LowerEqualElementOutPointName;
        }

        /// <summary>
        /// liefert eine Lower Equal element instanz.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // Creates a fresh runtime named by the provider. No state of this instance is carried
            // over here.
            return new LowerEqualElement(nameProvider());
        }

        /// <summary>
        /// liefert die eingangsbaustiene input 1. und input 2.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            // Inputs are numbered from 1 in the display text, so index 0 becomes 1.
            return string.Format(ElementText.LowerEqualElementInPointName, index + 1);
        }

        /// <summary>
        /// liefert die eingangsbaustiene in 1 und in 2.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            // The short name is numbered one-based as well, so the long and short labels match.
            return string.Format(ElementText.LowerEqualElementInPointShortName, index + 1);
        }

        /// <summary>
        /// liefert die ausgangsname o.
        /// </summary>
        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.LowerEqualElementOutPointShortName;
        }

        /// <summary>
        /// erzeugt einen neuen Lower Equal element baustein
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            // The datatype argument plays no part. The name comes from Names.New over the layout's
            // elements.
            return new LowerEqualElement(Names.New<LowerEqualElement>(layout.Elements));
        }
    }

    /// <summary>
    /// definiert die gui anzeige bzw. die eigenschaften des "größer gleich wie" bausteins.
    /// </summary>
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.GreaterEqualElementName", ImageResourceLocation = "ElementText.GreaterEqualElementImage")]
    [MetaInformation(Title = "MetaInfo.GreaterEqualElementTitle", Author = "MetaInfo.GreaterEqualElementAuthor", Description = "MetaInfo.GreaterEqualElementDescription", LicenseAgreement = "MetaInfo.GreaterEqualElementLicenseAgreement", Keywords = "MetaInfo.GreaterEqualElementKeywords", Version = "1.0")]
    public class GreaterEqualElement : CompareElement
    {

        /// <summary>
        /// A given runtime is used as is. The name argument only matters when the runtime is null.
        /// </summary>
        public GreaterEqualElement(string name, Circuitry.GreaterEqualElement runtime = null)
            : base(runtime ?? new Circuitry.GreaterEqualElement(name))
        {
        }

        /// <summary>
        /// liefert eine ausgangsnamen output.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            return ElementText.GreaterEqualElementOutPointName;
        }

        /// <summary>
        /// liefert eine Greater Equal Element instanz.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // Always builds a new runtime element from the provided name.
            return new GreaterEqualElement(nameProvider());
        }

        /// <summary>
        /// liefert die eingangsbaustiene input 1. und input 2.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            // The input number shown is index + 1.
            return string.Format(ElementText.GreaterEqualElementInPointName, index + 1);
        }

        /// <summary>
        /// liefert die eingangsbaustiene in 1 und in 2.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            // The short names use the same one-based numbering as the long names.
            return string.Format(ElementText.GreaterEqualElementInPointShortName, index + 1);
        }

        /// <summary>
        /// liefert die ausgangsname o.
        /// </summary>
        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.GreaterEqualElementOutPointShortName;
        }

        /// <summary>
        /// erzeugt eine neue Greater Equal element instanz.
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            // The datatype argument is ignored. The name is made unique within the layout.
            return new GreaterEqualElement(Names.New<GreaterEqualElement>(layout.Elements));
        }
    }

    /// <summary>
    /// definiert die gui anzeige bzw. die eigenschaften des "gleich wie" bausteins.
    /// </summary>
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.EqualElementName", ImageResourceLocation = "ElementText.EqualElementImage")]
    [MetaInformation(Title = "MetaInfo.EqualElementTitle", Author = "MetaInfo.EqualElementAuthor", Description = "MetaInfo.EqualElementDescription", LicenseAgreement = "MetaInfo.EqualElementLicenseAgreement", Keywords = "MetaInfo.EqualElementKeywords", Version = "1.0")]
    public class EqualElement : CompareElement
    {

        /// <summary>
        /// With a runtime supplied, the name parameter is not used.
        /// </summary>
        public EqualElement(string name, Circuitry.EqualElement runtime = null)
            : base(runtime ?? new Circuitry.EqualElement(name))
        {
        }

        /// <summary>
        /// liefert eine ausgangsnamen output.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            return ElementText.EqualElementOutPointName;
        }

        /// <summary>
        /// liefert eine Equal element instanz.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new EqualElement(nameProvider());
        }

        /// <summary>
        /// liefert eine eingangsbaustiene input 1. und input 2.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            // Index 0 is shown as input 1 and index 1 as input 2.
            return string.Format(ElementText.EqualElementInPointName, index + 1);
        }

        /// <summary>
        /// liefert die eingangsbaustiene in 1 und in 2.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            return string.Format(ElementText.EqualElementInPointShortName, index + 1);
        }

        /// <summary>
        /// liefert die ausgangsname o.
        /// </summary>
        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.EqualElementOutPointShortName;
        }

        /// <summary>
        /// erzeugt einen neuen Equal element baustein
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            // The datatype argument is not used. The name is chosen against the layout's current
            // elements.
            return new EqualElement(Names.New<EqualElement>(layout.Elements));
        }
    }

    /// <summary>
    /// definiert die gui anzeige bzw. die eigenschaften des "nicht gleich wie" bausteins.
    /// </summary>
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.NotEqualElementName", ImageResourceLocation = "ElementText.NotEqualElementImage")]
    [MetaInformation(Title = "MetaInfo.NotEqualElementTitle", Author = "MetaInfo.NotEqualElementAuthor", Description = "MetaInfo.NotEqualElementDescription", LicenseAgreement = "MetaInfo.NotEqualElementLicenseAgreement", Keywords = "MetaInfo.NotEqualElementKeywords", Version = "1.0")]
    public class NotEqualElement : CompareElement
    {
        /// <summary>
        /// The name is only applied when a new runtime has to be created.
        /// </summary>
        public NotEqualElement(string name, Circuitry.NotEqualElement runtime = null)
            : base(runtime ?? new Circuitry.NotEqualElement(name))
        {
        }

        /// <summary>
        /// liefert eine ausgangsnamen output.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            return ElementText.NotEqualElementOutPointName;
        }

        /// <summary>
        /// liefert eine Not Equal element instanz.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new NotEqualElement(nameProvider());
        }

        /// <summary>
        /// liefert die input 1. und input 2. eingangsbaustieneen.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            // Numbering is one-based for display, so index 1 gives 2.
            return string.Format(ElementText.NotEqualElementInPointName, index + 1);
        }

        /// <summary>
        /// liefert die eingangsbaustiene in 1 und in 2.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            return string.Format(ElementText.NotEqualElementInPointShortName, index + 1);
        }

        /// <summary>
        /// liefert die ausgangsname o.
        /// </summary>
        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.NotEqualElementOutPointShortName;
        }

        /// <summary>
        /// erzeugt einen neuen Not Equal element baustein
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            // The datatype is ignored. Only the layout is used, for naming.
            return new NotEqualElement(Names.New<NotEqualElement>(layout.Elements));
        }
    }
}
