/*
 * Wraps a runtime input element (InElementObject) for the designer, reading its datapoint type,
 * subtype, display text and read-on-init flag from the runtime's communication object. Most
 * getters return null or the Ok fault when that object is absent. Setting DatapointSubtype writes
 * to the communication object, then updates the context's datapoint type manager for the runtime
 * Out point, then re-signals DatapointTypeFault. Read-flag changes go through an undoable command
 * whose action is the two-argument ChangeReadGroupAddress overload. Connection-point names map
 * index 0 of the in-points, and indexes 0 and 1 of the out-points, to localized texts; other
 * indexes throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using InElementObject = Dravevio.LogicController.Circuitry.InElement;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(
        new[] { Datatype.OneBit },
        DefaultNameResourceLocation = "ElementText.InElementName",
        ImageResourceLocation = "ElementText.InElement",
        ColorizeImageByDatatype = true)]
    public partial class InElement : RuntimeElement, IVisualExternalElement, IDatatypeProvider
    {
        public IVisualParameter<bool> ReadGroupAddress { get; private set; }
        public IVisualParameter InitialValue { get; private set; }
        public IVisualParameter<bool> SetInitialValue { get; private set; }

        public IDatapointType DatapointType
        {
            get { return ComObject == null ? null : ComObject.DatapointType; }
        }

        public IDatapointSubtype DatapointSubtype
        {
            get
            {
                return ComObject == null ? null : ComObject.DatapointSubtype;
            }
            set
            {
                // Set receives the current subtype, the new one and a setter that writes into the
                // runtime's communication object; the property name is passed explicitly.
                Set(
                    DatapointSubtype,
                    value,
                    (subtype) => TypedRuntime<InElementObject>().ComObject.DatapointSubtype = subtype,
                    null,
                    "DatapointSubtype");
                // The type manager update and the fault notification run after Set on every
                // assignment, whether or not the subtype changed.
                Runtime.Context.DatapointTypeManager.UpdateCurrentType(TypedRuntime<InElementObject>().Out, DatapointType, DatapointSubtype);
                OnPropertyChanged(() => DatapointTypeFault);
            }
        }

        public IVisualConnectionPoint ConnectionPoint
        {
            // Out-point 0 is the value output, so that is the one exposed as the element's
            // connection point.
            get { return Outs.First(); }
        }

        private IComObject ComObject
        {
            get { return TypedRuntime<InElementObject>().ComObject; }
        }

        // A missing communication object and a null fault on it both count as Ok.
        public override IDatapointTypeFault GetAnyOtherDatapointTypeFault()
        {
            var comObject = TypedRuntime<InElementObject>().ComObject;
            return comObject == null || comObject.DatapointTypeFault == null
                ? Gui.DatapointTypeFault.Ok
                : comObject.DatapointTypeFault;
        }

        // Only raises the change notification, so bindings re-read DatapointTypeFault.
        public override void EvaluateDatapointTypeFault()
        {
            OnPropertyChanged(() => DatapointTypeFault);
        }

        public Datatype DataType
        {
            get { return TypedRuntime<InElementObject>().DataType; }
        }

        public override void ValidateDatatype()
        {
            // Validation looks only at out-point 0, the value output; the telegram-received output
            // is not checked.
            DatapointTypeFault = Outs.First().ValidateDataType();
        }

        // The single in-point is the trigger that requests a value read; any index other than 0
        // throws ArgumentException.
        protected override string InPointNameProvider(int index)
        {
            switch (index)
            {
                case 0: 
                    return ElementText.InElementInPointTriggerValueReadName;
                default:
                    throw new ArgumentException("index is not defined for this element", "index");
            }
        }

        protected override string InPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.InElementInPointTriggerValueReadShortName;
                default:
                    throw new ArgumentException("index is not defined for this element", "index");
            }
        }

        // Out-point 0 carries the value and out-point 1 signals a received telegram; indexes 2 and
        // up throw.
        protected override string OutPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.InElementOutPointNameName;
                case 1:
                    return ElementText.TelegramReceivedOutPointName;
                default:
                    throw new ArgumentException("index is not defined for this element", "index");
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.InElementOutPointShortNameName;
                case 1:
                    return ElementText.TelegramReceivedOutPointShortName;
                default:
                    throw new ArgumentException("index is not defined for this element", "index");
            }
        }

        // Datatype updates from connected points are ignored; the datatype comes from the runtime
        // element.
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
        }

        // A new list is built on each read, in the order initial value, set-initial-value flag,
        // read flag.
        public override IEnumerable<IVisualParameter> ConfigurableParameters
        {
            get
            {
                return new List<IVisualParameter>()
                {
                    InitialValue,
                    SetInitialValue,
                    ReadGroupAddress
                };
            }
        }

        // The copy keeps this element's datatype and takes its name from the provider.
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new InElement(nameProvider(), null, DataType);
        }

        // The name is generated by Names.New against the elements already in the layout.
        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            return new InElement(Names.New<InElement>(layout.Elements), null, datatype);
        }

        // No point restricts the type of any other point on this element.
        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        // The two initial-value parameters are copied here; the read flag is carried over
        // separately in SpecialAfterCloneAction.
        public override IVisualElement Clone(Func<string> nameProvider)
        {
            var clone = ((InElement)base.Clone(nameProvider));
            clone.InitialValue.Value = InitialValue.Value;
            clone.SetInitialValue.Value = SetInitialValue.Value;
            return clone;
        }

        // Copies the source's read flag straight into the clone's communication object, without an
        // undo command.
        protected override void SpecialAfterCloneAction(RuntimeElement source, RuntimeElement cloned)
        {
            ((InElement) cloned).TypedRuntime<InElementObject>().ComObject.SetReadGroupAddress(
                ((InElement) source).ReadGroupAddress.Value);
        }

        public override string SubText
        {
            get
            {
                return ComObject.CreateDisplayText();
            }
        }

        public override ImageSource Image
        {
            get { return ImageCache.GetImage(GetType(), DataType); }
        }

        private static byte BoolToByte(bool value)
        {
            return value ? (byte)1 : (byte)0;
        }

        // Any non-zero byte counts as true, so 2 gives true and only 0 gives false.
        private static bool ByteToBool(byte value)
        {
            return value != 0;
        }

        // False when there is no communication object, otherwise the object's ReadOnInitFlag.
        private bool ReadGroupAddressPredicate()
        {
            return TypedRuntime<InElementObject>().ComObject != null
                   && TypedRuntime<InElementObject>().ComObject.ReadOnInitFlag;
        }

        // The command is given this element, the current flag as the old value, the requested
        // value and the two-argument overload as the action that applies a value.
        private void ChangeReadGroupAddress(bool read)
        {
            IUndoableCommand command = ReadGroupAddress.CommandCreator.Create<ChangeVisualParameterCommand<bool>,
                                         IVisualElement, bool, bool, Action
                                             <bool, bool>>(
                                                 this,
                                                 TypedRuntime
                                                     <InElementObject>().ComObject.
                                                     ReadOnInitFlag, read, ChangeReadGroupAddress);
            // When CanExecute does not report success, the flag stays as it is and nothing else
            // happens.
            if (command.CanExecute().Success)
            {
                command.Execute();
            }
        }

        // The first argument, the old value, is unused; only the new value is written, then Image
        // is re-signalled.
        private void ChangeReadGroupAddress(bool a, bool @new)
        {
            TypedRuntime<InElementObject>().ComObject.SetReadGroupAddress(@new);
            OnPropertyChanged(() => Image);
        }

        // Writes the subtype directly, without the type manager update or fault notification done
        // by the DatapointSubtype setter.
        private void ChangeToDatapointSubtypeExecute(IDatapointSubtype subtype)
        {
            TypedRuntime<InElementObject>().ComObject.DatapointSubtype = subtype;
        }

    }
}
