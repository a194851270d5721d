/*
 * Presents a web input element in the circuit editor: one out point whose datatype is fixed at
 * construction, plus four parameters for minimum, maximum, element name and index, which are both
 * configured and persisted. The minimum and maximum parameters are built by reflection as generic
 * types closed over that datatype, each with a validator that reads the other bound. The element
 * name parameter follows the element's Name through a PropertyChanged handler. The datapoint type
 * and subtype are read from the runtime's ComObject, and setting the subtype also updates the
 * datapoint type manager for the runtime out point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(new Datatype[] { }, DefaultNameResourceLocation = @"ElementText.WebInputElementName", ImageResourceLocation = @"ElementText.WebInputElementImage")]
    [MetaInformation(
         Title = @"MetaInfo.WebInputElementTitle",
         Author = @"MetaInfo.WebInputElementAuthor",
         Description = @"MetaInfo.WebInputElementDescription",
         LicenseAgreement = @"MetaInfo.WebInputElementLicenseAgreement",
         Keywords = @"MetaInfo.WebInputElementKeywords",
         Version = @"1.0")]
    [PropertyChanged.DoNotNotify]
    public class WebInputElement : RuntimeElement, IVisualExternalElement, IDatatypeProvider, IPersistableVisualParameters
    {
        // Types listed here get false as the third constructor argument of MinValue and MaxValue;
        // all other types get true.
        private readonly List<Datatype> _datatypesWithoutMinMax = new List<Datatype>() { Datatype.OneBit, Datatype.TwoBit, Datatype.Color, Datatype.DateTime, Datatype.Color  };

        // When no runtime is passed, one is built with the given name and datatype, and that
        // datatype also picks the generic type of both bound parameters.
        public WebInputElement(string name, Circuitry.WebInputElement runtime = null, Datatype datatype = Datatype.OneBit)
            : base(runtime ?? new Circuitry.WebInputElement(name, null, datatype))
        {
            // The validator for MinValue reads MaxValue.Value through a delegate, so the value is
            // read only when the delegate runs and MaxValue need not exist yet at this point.
            var minimum = typeof(ValueValidator<>).MakeType(datatype).GetConstructors().First().Invoke(new Func<object>[] {() => MaxValue.Value});
            // Likewise, the validator given to MaxValue reads MinValue.Value only when it is
            // invoked.
            var maximum = typeof(ValueValidator<>).MakeType(datatype).GetConstructors().First().Invoke(new Func<object>[] {() => MinValue.Value});
            
            var includeTwoParameters = !_datatypesWithoutMinMax.Contains(datatype);
            // The first constructor is invoked with arguments by position, so this array must
            // match its parameter order; Value.Min and Value.Max of the datatype give the range,
            // and the validator sits in the ninth of ten slots.
            MinValue = (IVisualParameter)typeof(VisualCircuityParameter<>).MakeType(datatype).GetConstructors().First()
                        .Invoke(new[]
                        {
                            TypedRuntime<Circuitry.WebInputElement>().MinValue,
                            ElementText.WebInputElementMinValueParameterName,
                            includeTwoParameters,
                            ElementText.WebInputElementMinValueParameterDescription,
                            Value.Min(datatype),
                            Value.Max(datatype),
                            this, null, minimum, null
                        });

            // Built the same way as MinValue, but with its validator in the eighth slot instead of
            // the ninth.
            MaxValue = (IVisualParameter)typeof(VisualCircuityParameter<>).MakeType(datatype).GetConstructors().First()
                        .Invoke(new[]
                        {
                            TypedRuntime<Circuitry.WebInputElement>().MaxValue,
                            ElementText.WebInputElementMaxValueParameterName,
                            includeTwoParameters,
                            ElementText.WebInputElementMaxValueParameterDescription,
                            Value.Min(datatype),
                            Value.Max(datatype),
                            this, maximum, null, null
                        });

            // Keyed by the fixed text ElementName rather than a localized name; its value is kept
            // equal to the element's Name by OnPropertyChanged.
            ElementName = new VisualCircuityParameter<string>(TypedRuntime<Circuitry.WebInputElement>().ElementName, @"ElementName",
                                                               false, string.Empty, null, null, this,
                                                               null, null, null);

            // Index spans the full uint range, from 0 to 4294967295.
            Index = new VisualCircuityParameter<uint>(TypedRuntime<Circuitry.WebInputElement>().Index, ElementText.WebInputElementIndexParameterName, true,
                                                       ElementText.WebInputElementIndexParameterDescription, uint.MinValue, uint.MaxValue,
                                                       this, null, null, null);
            // Subscribes only after all parameters exist, because the handler writes to
            // ElementName.
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a Name change is handled; other property changes leave the parameters
            // untouched.
            if (args.PropertyName == "Name")
            {
                ElementName.Value = Name;
            }
        }

        public Datatype DataType { get { return TypedRuntime<Circuitry.WebInputElement>().DataType; } }

        public IVisualParameter MinValue { get; set; }

        public IVisualParameter MaxValue { get; set; }

        public IVisualParameter ElementName { get; set; }

        public IVisualParameter Index { get; set; }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.WebInputElementOutPointName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // Passes the current DataType so a copy keeps the same datatype and therefore the same
            // parameter types.
            return new WebInputElement(nameProvider(), null, DataType);
        }

        protected override string InPointNameProvider(int index)
        {
            // Each in point name is the localized pattern formatted with the point's index.
            return string.Format(ElementText.WebInputElementInPointName, index);
        }

        protected override string InPointShortNameProvider(int index)
        {
            return string.Format(ElementText.WebInputElementInPointShortName, index);
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.WebInputElementOutPointShortName;
        }

        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            return new WebInputElement(Names.New<WebInputElement>(layout.Elements), null, datatype);
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        public override void ValidateDatatype()
        {
            // Only the first out point is validated.
            DatapointTypeFault = Outs.First().ValidateDataType();
        }

        private IComObject ComObject { get { return TypedRuntime<Circuitry.WebInputElement>().ComObject; } }

        public override IVisualElement Clone(Func<string> nameProvider)
        {
            // The copy already has the same datatype through Create, so the four values are
            // assigned between parameters of matching type.
            var clone = (WebInputElement)base.Clone(nameProvider);
            clone.ElementName.Value = ElementName.Value;
            clone.Index.Value = Index.Value;
            clone.MinValue.Value = MinValue.Value;
            clone.MaxValue.Value = MaxValue.Value;
            return clone;
        }

        // Null when the runtime has no ComObject.
        public IDatapointType DatapointType { get { return ComObject == null ? null : ComObject.DatapointType; } }

        public IDatapointSubtype DatapointSubtype
        {
            get
            {
                return ComObject == null ? null : ComObject.DatapointSubtype;
            }
            set
            {
                // Set receives the current subtype, the new one and a delegate that writes the
                // subtype onto the runtime ComObject, under the property name DatapointSubtype.
                Set(DatapointSubtype, value,
                    subtype =>
                    {
                        TypedRuntime<Circuitry.WebInputElement>().ComObject.DatapointSubtype = subtype;
                    },
                    null, @"DatapointSubtype");
                // Runs after Set, so the manager receives the subtype as read back from ComObject
                // together with its datatype.
                Runtime.Context.DatapointTypeManager.UpdateCurrentType(TypedRuntime<Circuitry.WebInputElement>().Out, DatapointType, DatapointSubtype);
                // The fault may change with the subtype, so listeners are told to read it again.
                OnPropertyChanged(() => DatapointTypeFault);
            }
        }

        public IVisualConnectionPoint ConnectionPoint { get { return Outs.First(); } }

        // Holds the same four parameters, in the same order, as ConfigurableParameters, so
        // whatever can be edited is also saved.
        public IEnumerable<IVisualParameter> PersistableParameters
        {
            get
            {
                return new[] {MinValue, MaxValue, ElementName, Index};
            }
        }

        public override IEnumerable<IVisualParameter> ConfigurableParameters
        {
            get
            {
                return new List<IVisualParameter> { MinValue, MaxValue, ElementName, Index };
            }
        }

    }
}
