/*
 * Presents a circuitry output element in the editor and keeps the visibility of its write
 * parameters consistent with each other. The three private change handlers set which parameters
 * are visible. Each of them then calls FireOnParametersChanged, unless fireEvent is false, so
 * views re-read ConfigurableParameters. That list also drops the change-threshold parameters when
 * the runtime element is not numeric. Datapoint type, subtype and faults are read from the runtime
 * element's ComObject. Setting a subtype writes it back there and updates the shared type manager
 * for the runtime In point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using System.Windows.Media;
using CircuitryOutElement = Dravevio.LogicController.Circuitry.OutElement;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(new[] { Datatype.Any }, DefaultNameResourceLocation = "ElementText.OutElementName", ImageResourceLocation = "ElementText.OutElement", ColorizeImageByDatatype = true)]
    public partial class OutElement : RuntimeElement, IVisualExternalElement, IDatatypeProvider
    {
        // CyclicTime is visible only while CyclicSending is true. With fireEvent false, only the
        // visibility is updated and no change notification is raised.
        private void CyclicSendingChanged(bool fireEvent = true)
        {
            CyclicTime.IsVisible = CyclicSending.Value;
            if (fireEvent)
            {
                FireOnParametersChanged();
            }
        }

        // WriteOnChange shows ChangeDefinedIn and whichever value parameter matches its current
        // setting, while WriteAlways hides all three. Any other enum value throws.
        private void WriteBehaviorChanged(OutputWriteBehavior state, bool fireEvent = true)
        {
            switch (state)
            {
                case OutputWriteBehavior.WriteOnChange:
                    ChangeDefinedIn.IsVisible = true;
                    // Exactly one of these two lines turns a value parameter on, unless
                    // ChangeDefinedIn holds a value other than Absolute or Relative, in which case
                    // both stay hidden.
                    ChangeValueAbsolute.IsVisible = ChangeDefinedIn.Value == ChangeDefined.Absolute;
                    ChangeValueRelative.IsVisible = ChangeDefinedIn.Value == ChangeDefined.Relative;
                    break;
                case OutputWriteBehavior.WriteAlways:
                    ChangeDefinedIn.IsVisible = false;
                    ChangeValueAbsolute.IsVisible = false;
                    ChangeValueRelative.IsVisible = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("state", state, null);
            }
            if (fireEvent)
            {
                FireOnParametersChanged();
            }
        }

        // Absolute and Relative each show one value parameter and hide the other. The current
        // WriteBehavior is not consulted here.
        private void ChangeDefinedInChanged(ChangeDefined state, bool fireEvent = true)
        {
            switch (state)
            {
                case ChangeDefined.Absolute:
                    ChangeValueAbsolute.IsVisible = true;
                    ChangeValueRelative.IsVisible = false;
                    break;
                case ChangeDefined.Relative:
                    ChangeValueAbsolute.IsVisible = false;
                    ChangeValueRelative.IsVisible = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("state", state, null);
            }
            if (fireEvent)
            {
                FireOnParametersChanged();
            }
        }

        // Raising the notification for the whole ConfigurableParameters property makes bound views
        // fetch the list again, so they pick up the visibility flags just changed.
        private void FireOnParametersChanged()
        {
            OnPropertyChanged(() => ConfigurableParameters);
        }

        public override IEnumerable<IVisualParameter> ConfigurableParameters
        {
            get
            {
                // Except removes the three change parameters by reference equality and also
                // collapses any duplicates in the base list.
                return TypedRuntime<CircuitryOutElement>().IsNumericOutElement ? base.ConfigurableParameters : base.ConfigurableParameters.Except(new IVisualParameter[] { ChangeDefinedIn, ChangeValueAbsolute, ChangeValueRelative });
            }
        }

        public Datatype DataType
        {
            get { return TypedRuntime<CircuitryOutElement>().DataType; }
        }

        public IVisualParameter<OutputWriteBehavior> WriteBehavior { get; private set; }
        public IVisualParameter<ChangeDefined> ChangeDefinedIn { get; private set; }
        public IVisualParameter ChangeValueAbsolute { get; private set; }
        public VisualCircuitryEnumParameter<ChangeValueRelative> ChangeValueRelative { get; private set; }
        public IVisualParameter<bool> CyclicSending { get; private set; }
        public IVisualParameter<TimeSpan> CyclicTime { get; private set; }

        public IDatapointType DatapointType
        {
            // Yields null instead of throwing while the runtime element has no ComObject.
            get { return ComObject == null ? null : ComObject.DatapointType; }
        }

        public IDatapointSubtype DatapointSubtype
        {
            get { return ComObject == null ? null : ComObject.DatapointSubtype; }
            set
            {
                // The setter passes the current subtype as the old value and a lambda that stores
                // the new one on the runtime ComObject.
                Set(DatapointSubtype, value, s => TypedRuntime<CircuitryOutElement>().ComObject.DatapointSubtype = s, null, "DatapointSubtype");
                // The type manager is told the new type pair for the runtime In point only after
                // the subtype is stored, so it reads the updated DatapointSubtype.
                Runtime.Context.DatapointTypeManager.UpdateCurrentType(TypedRuntime<CircuitryOutElement>().In, DatapointType, DatapointSubtype);
                OnPropertyChanged(() => DatapointTypeFault);
            }
        }

        public override void ValidateDatatype()
        {
            // First throws if the element has no in points.
            DatapointTypeFault = Ins.First().ValidateDataType();
        }

        public IVisualConnectionPoint ConnectionPoint { get { return Ins.First(); } }

        private IComObject ComObject { get { return TypedRuntime<CircuitryOutElement>().ComObject; } }

        public override IVisualElement Clone(Func<string> nameProvider)
        {
            // The base clone supplies a fresh OutElement. The six parameter values are then copied
            // onto it one by one.
            var clone = (OutElement)base.Clone(nameProvider);
            clone.ChangeDefinedIn.Value = ChangeDefinedIn.Value;
            clone.ChangeValueAbsolute.Value = ChangeValueAbsolute.Value;
            clone.ChangeValueRelative.Value = ChangeValueRelative.Value;
            clone.CyclicSending.Value = CyclicSending.Value;
            clone.CyclicTime.Value = CyclicTime.Value;
            clone.WriteBehavior.Value = WriteBehavior.Value;
            return clone;
        }

        public override IDatapointTypeFault GetAnyOtherDatapointTypeFault()
        {
            // A missing ComObject and a ComObject without a fault both count as Ok.
            if (ComObject == null || ComObject.DatapointTypeFault == null)
            {
                return Gui.DatapointTypeFault.Ok;
            }
            return ComObject.DatapointTypeFault;
        }

        public override void EvaluateDatapointTypeFault()
        {
            // Only raises a change notification for DatapointTypeFault and computes nothing
            // itself.
            OnPropertyChanged(() => DatapointTypeFault);
        }

        protected override string InPointNameProvider(int index)
        {
            // Every in point index gets the same display name.
            return ElementText.OutElementInPointNameName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // The copy keeps this element's DataType and passes null as the runtime argument.
            return new OutElement(nameProvider(), null, DataType);
        }

        protected override string InPointShortNameProvider(int index)
        {
            return ElementText.OutElementInPointShortNameName;
        }

        // Data type changes on connection points are deliberately ignored here.
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info) { }

        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            // Names.New derives a new name from the elements already in the layout.
            return new OutElement(Names.New<OutElement>(layout.Elements), null, datatype);
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            // No connection point restricts this element's type.
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        public override string SubText { get { return ComObject.CreateDisplayText(); } }

        // Images are cached per element type and DataType, which matches ColorizeImageByDatatype
        // in the descriptor.
        public override System.Windows.Media.ImageSource Image { get { return ImageCache.GetImage(GetType(), DataType); } }
    }
}
