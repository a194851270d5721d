/*
 * Wraps a runtime web output as a diagram element, creating one with the given datatype when none
 * is passed. It exposes an Index parameter and an ElementName parameter, and keeps ElementName
 * equal to the element's Name by listening to its own PropertyChanged. Datatype comes from the
 * runtime element, and datapoint type and subtype come from the runtime's ComObject. Setting the
 * subtype writes it back and informs the DatapointTypeManager. Both parameters are listed as
 * configurable and persistable, and Create and Clone carry them over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    using Attributes;
    using Properties;

    [MetaInformation(Title = "MetaInfo.WebOutputElementTitle", Author = "MetaInfo.WebOutputElementAuthor", Description = "MetaInfo.WebOutputElementDescription", LicenseAgreement = "MetaInfo.WebOutputElementLicenseAgreement", Keywords = "MetaInfo.WebOutputElementKeywords", Version = "1.0")]
    [ElementDescriptor(new Datatype[] { }, DefaultNameResourceLocation = "ElementText.WebOutputElementName", ImageResourceLocation = "ElementText.WebOutputElementImage")]
    [PropertyChanged.DoNotNotify]
    public class WebOutputElement : RuntimeElement, IVisualExternalElement, IDatatypeProvider, IPersistableVisualParameters
    {
        private uint _index;

        public WebOutputElement(string name, Circuitry.WebOutputElement runtime = null, Datatype datatype = Datatype.OneBit) : base(runtime ?? new Circuitry.WebOutputElement(name, dataType: datatype))
        {
            // Accepts any uint value, from 0 to uint.MaxValue.
            Index = new VisualCircuityParameter<uint>(
                TypedRuntime<Circuitry.WebOutputElement>().Index,
                ElementText.WebOutputElementIndexParameterName,
                true,
                ElementText.WebOutputElementIndexParameterDescription,
                0,
                uint.MaxValue,
                this);

            // Has no bounds, an empty description and DummyValidator instances for both
            // validators. Its value is driven by Name through OnPropertyChanged.
            ElementName = new VisualCircuityParameter<string>(TypedRuntime<Circuitry.WebOutputElement>().ElementName, "ElementName", false, string.Empty, 
                null, null, this, new DummyValidator(), new DummyValidator());
            // Subscribes to this element's own notifications so renames reach ElementName.
            PropertyChanged += OnPropertyChanged;
        }

        // Reacts only to "Name". For example, renaming the element to X sets ElementName.Value to
        // X.
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Name")
            {
                ElementName.Value = Name;
            }
        }

        public IVisualParameter Index { get; set; }
        public IVisualParameter ElementName { get; set; }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.WebOutputElementOutPointName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // Passes the current DataType, and the object initializer copies Index into the new
            // element's Index parameter.
            return new WebOutputElement(nameProvider(), null, DataType) { Index = { Value = Index.Value } };
        }

        protected override string InPointNameProvider(int index)
        {
            // Substitutes the in point index into the localized format string.
            return string.Format(ElementText.WebOutputElementInPointName, index);
        }
       
        protected override string InPointShortNameProvider(int index)
        {
            return string.Format(ElementText.WebOutputElementInPointShortName, index);
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.WebOutputElementOutPointShortName;
        }

        // Unlike the PID element, this factory passes the requested datatype on to the runtime.
        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            return new WebOutputElement(Names.New<WebOutputElement>(layout.Elements), null, datatype);
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
        }

        public override void ValidateDatatype()
        {
            // Validates only the first in point. First throws if Ins is empty.
            DatapointTypeFault = Ins.First().ValidateDataType();
        }

        private IComObject ComObject => TypedRuntime<Circuitry.WebOutputElement>().ComObject;

        public Datatype DataType => TypedRuntime<Circuitry.WebOutputElement>().DataType;

        // Null when the runtime has no ComObject.
        public IDatapointType DatapointType => ComObject?.DatapointType;

        public IDatapointSubtype DatapointSubtype
        {
            get
            {
                return ComObject?.DatapointSubtype;
            }
            // Set receives the current and new subtype plus an action that writes into the runtime
            // ComObject. The manager update then reads DatapointSubtype back from the ComObject,
            // and DatapointTypeFault is raised last so views re-check the fault.
            set
            {
                
                Set(DatapointSubtype, value,
                    subtype => TypedRuntime<Circuitry.WebOutputElement>().ComObject.DatapointSubtype = subtype);
                Runtime.Context.DatapointTypeManager.UpdateCurrentType(TypedRuntime<Circuitry.WebOutputElement>().In, DatapointType, DatapointSubtype);
                OnPropertyChanged(() => DatapointTypeFault);
            }
        }

        public IVisualConnectionPoint ConnectionPoint => Ins.First();
        
        // Copies Index and ElementName onto the base clone.
        public override IVisualElement Clone(Func<string> nameProvider)
        {
            var element = (WebOutputElement) base.Clone(nameProvider);
            element.Index.Value = Index.Value;
            element.ElementName.Value = ElementName.Value;
            return element;
        }

        // No other point restricts this element's datatype.
        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        public override IEnumerable<IVisualParameter> ConfigurableParameters
        {
            // Builds a new list on every read.
            get { return new List<IVisualParameter> { Index, ElementName }; }
        }

        public IEnumerable<IVisualParameter> PersistableParameters => new IVisualParameter[] {Index, ElementName};
    }
}
