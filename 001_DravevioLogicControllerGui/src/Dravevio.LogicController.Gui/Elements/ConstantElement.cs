/*
 * Generic element whose single output supplies a fixed value of type T, wrapping a
 * Circuitry.ConstantElement<T> runtime that provides the datatype and the datapoint type manager.
 * ConstantValue is the one user-configurable parameter, and SubType is the one persisted
 * parameter. Its output is exposed as ConnectionPoint through IVisualExternalElement, so
 * UpdateDatapointTypesInChain treats that output as a strong type provider. The element ignores
 * datatype updates from neighbours and reports no type-restricting points, so its type comes only
 * from its runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Properties;
using Ets.Sdk.Devices.ApplicationProgram.ComObjects;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(Datatype.Any, DefaultNameResourceLocation = "ElementText.ConstantElementName",
        ImageResourceLocation = "ElementText.ConstantElement")]
    public partial class ConstantElement<T> : RuntimeElement, IVisualExternalElement, IPersistableVisualParameters where T : IComparable<T>
    {
        public IVisualParameter<T> ConstantValue { get; set; }

        public IVisualParameter<uint?> SubType { get; set; }

        /// <summary>
        /// Number of the chosen subtype of DatapointType; null means no subtype is selected.
        /// </summary>
        private uint? _subType;

        public override IEnumerable<IVisualParameter> ConfigurableParameters
        {
            get
            {
                // SubType is left out here and appears under PersistableParameters instead.
                return new IVisualParameter<T>[] { ConstantValue };
            }
        }

        public Datatype DataType
        {
            get { return TypedRuntime<Circuitry.ConstantElement<T>>().DataType; }
        }

        /// <summary>
        /// Inputs get empty names for any index and never throw, unlike the output providers.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            return string.Empty;
        }

        protected override string InPointShortNameProvider(int index)
        {
            return string.Empty;
        }

        protected override string OutPointNameProvider(int index)
        {
            // Only output index 0 exists; any other index throws ArgumentException.
            switch (index)
            {
                case 0:
                    return ElementText.ConstantElementOutPointNameName;
                default:
                    throw new ArgumentException("index is not defined for this element", "index");
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.ConstantElementOutPointShortNameName;
                default:
                    throw new ArgumentException("index is not defined for this element", "index");
            }
        }

        /// <summary>
        /// Left empty so that neighbouring points never change the constant's datatype.
        /// </summary>
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
        }

        public override IVisualElement Clone(Func<string> nameProvider)
        {
            var copy = (ConstantElement<T>)base.Clone(nameProvider);
            // The clone gets its own ConstantValue parameter, so the value is copied onto it after
            // base cloning.
            copy.ConstantValue.Value = ConstantValue.Value;
            return copy;
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // The copy keeps the current DataType and passes null as the second constructor
            // argument.
            return new ConstantElement<T>(nameProvider(), null, DataType);
        }


        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            // Names.New receives the layout's existing elements when it builds the name for the
            // new constant.
            return new ConstantElement<T>(Names.New<ConstantElement<T>>(layout.Elements), null, datatype);
        }


        public IDatapointType DatapointType
        {
            // Resolves the main datapoint type for DataType through the runtime context's manager.
            get { return TypedRuntime<Circuitry.ConstantElement<T>>().Context.DatapointTypeManager.GetFor(DataType); }
        }

        public IDatapointSubtype DatapointSubtype
        {
            get { return _subType == null ? null : DatapointType.GetSubType(_subType.Value); }
            // Set gets the old subtype, the new one and an action storing only its Number (null
            // when the subtype is null). For example, a subtype numbered 5 stores 5, and the
            // getter later returns DatapointType.GetSubType(5).
            set { Set(DatapointSubtype, value, subtype => _subType = subtype == null ? (uint?)null : subtype.Number, null, "DatapointSubtype"); }

        }


        public IVisualConnectionPoint ConnectionPoint
        {
            // Outs.First() throws if the element has no outputs.
            get { return Outs.First(); }
        }

        public IEnumerable<IVisualParameter> PersistableParameters
        {
            get { return new[] { SubType }; }
        }
    }
}
