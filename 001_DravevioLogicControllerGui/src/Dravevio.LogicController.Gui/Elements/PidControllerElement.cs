/*
 * Wraps a runtime PID controller as an editable diagram element, creating a new runtime one from
 * the name when none is passed in. It exposes the controller type, the anti-windup flag and the
 * two limits as parameters. In points have fixed indexes: 0 setpoint, 1 process input, 2
 * proportional coefficient, 3 integral time, 4 derivative time and 5 reset. The chosen controller
 * type decides which coefficient in points are listed as configurable. Datatype restriction ties
 * In and Setpoint together through a lazily built MappedPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(new Datatype[] { }, DefaultNameResourceLocation = "ElementText.PidControllerElementName", ImageResourceLocation = "ElementText.PidControllerElementImage")]
    [MetaInformation(Title = "MetaInfo.PidControllerElementTitle", Author = "MetaInfo.PidControllerElementAuthor", Description = "MetaInfo.PidControllerElementDescription", LicenseAgreement = "MetaInfo.PidControllerElementLicenseAgreement", Keywords = "MetaInfo.PidControllerElementKeywords", Version = "1.0")]
    public class PidControllerElement : RuntimeElement
    {
        // Numeric datatypes, plus default(Datatype), accepted by the type-restricted in and out
        // points built in CreateInPoint and CreateOutPoint.
        private static readonly Datatype[] _allowedTypes =
        {
            Datatype.OneByteSigned,
            Datatype.OneByteUnsigned,
            Datatype.TwoByteSigned,
            Datatype.TwoByteUnsigned,
            Datatype.FourByteSigned,
            Datatype.FourByteUnsigned,
            Datatype.FourByteFloat,
            Datatype.TwoByteFloat,
            default(Datatype)
        };

        // In points shown as configurable. InitConfigurableIns fills it once from the controller
        // type, and GetVisibilitySwicherForControllerType hands it to the command built on each
        // type change.
        private readonly List<IVisualInPoint> _configurableIns = new List<IVisualInPoint>();

        public PidControllerElement(string name, Circuitry.PidControllerElement runtime = null) :
            base(runtime ?? new Circuitry.PidControllerElement(name))
        {
            // ControllerType must be built before InitConfigurableIns, which reads
            // ControllerType.Value. Its AfterChangedCommand rebuilds the active in point set
            // whenever the type changes.
            ControllerType = new VisualCircuitryEnumParameter<PidControllerType>(TypedRuntime<Circuitry.PidControllerElement>().Type, ElementText.PidControllerControllerTypeParameterName, true,
                ElementText.PidControllerControllerTypeParameterDescription, this) {AfterChangedCommand = GetVisibilitySwicherForControllerType};
            // Reads Ins[2] to Ins[4] through the named properties, so the base constructor must
            // already have created the in points.
            InitConfigurableIns();
            // AntiWindUpChanged is passed as the callback, so toggling the flag shows or hides
            // both limits.
            AntiWindUp = new VisualCircuityParameter<bool>(TypedRuntime<Circuitry.PidControllerElement>().AntiWindUp, ElementText.PidControllerAntiWindUpParameterName, true, ElementText.PidControllerAntiWindUpParameterDescription, false, true, this, null, null, AntiWindUpChanged);
            // The third argument is the runtime's current anti-windup flag, so both limits start
            // in step with it. Both limits accept the full double range.
            LowerLimit = new VisualCircuityParameter<double>(TypedRuntime<Circuitry.PidControllerElement>().LowerLimit, ElementText.PidControllerLowerLimitParameterName, TypedRuntime<Circuitry.PidControllerElement>().AntiWindUp.Value, ElementText.PidControllerLowerLinmitParameterDescription, double.MinValue, double.MaxValue, this);
            UpperLimit = new VisualCircuityParameter<double>(TypedRuntime<Circuitry.PidControllerElement>().UpperLimit, ElementText.PidControllerUpperLimitParameterName, TypedRuntime<Circuitry.PidControllerElement>().AntiWindUp.Value, ElementText.PidControllerUpperLimitParameterDescription, double.MinValue, double.MaxValue, this);
        }

        // The proportional coefficient is always listed. PI adds integral time, PD adds derivative
        // time, and PID adds both. For example, PD gives [ProportionalCoefficient,
        // DerivativeTime]. Any other enum value throws ArgumentOutOfRangeException.
        private void InitConfigurableIns()
        {
            _configurableIns.Add(ProportionalCoefficient);
            switch (ControllerType.Value)
            {
                case PidControllerType.P:
                    break;
                case PidControllerType.PI:
                    _configurableIns.Add(IntegralTime);
                    break;
                case PidControllerType.PD:
                    _configurableIns.Add(DerivativeTime);
                    break;
                case PidControllerType.PID:
                    _configurableIns.Add(IntegralTime);
                    _configurableIns.Add(DerivativeTime);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Sets both limits' IsVisible to the new flag, then raises ConfigurableParameters so views
        // re-read the parameter list.
        private void AntiWindUpChanged(bool isActive)
        {
            LowerLimit.IsVisible = isActive;
            UpperLimit.IsVisible = isActive;
            OnPropertyChanged(() => ConfigurableParameters);
        }

        // Builds the command that ControllerType runs after a change. It passes _configurableIns,
        // the parameter's CommandCreator and the context, and chains AsActive for each in point
        // the new type uses. For example, PI marks ProportionalCoefficient and IntegralTime. Its
        // callback raises ConfigurableIns. A value outside the four known types yields null.
        private SwitchVisibilityAndIsActiveCommand GetVisibilitySwicherForControllerType(ICommandContext context)
        {
            switch (ControllerType.Value)
            {
                case PidControllerType.P:
                    //P
                    return new SwitchVisibilityAndIsActiveCommand(_configurableIns, ControllerType.CommandCreator, context, () =>
                    {
                        OnPropertyChanged(() => ConfigurableIns);
                    }).AsActive(ProportionalCoefficient);
                case PidControllerType.PI:
                    //PI
                    return new SwitchVisibilityAndIsActiveCommand(_configurableIns, ControllerType.CommandCreator, context, () =>
                    {
                        OnPropertyChanged(() => ConfigurableIns);
                    }).AsActive(ProportionalCoefficient).AsActive(IntegralTime);
                case PidControllerType.PD:
                    //PD
                    return new SwitchVisibilityAndIsActiveCommand(_configurableIns, ControllerType.CommandCreator, context, () =>
                    {
                        OnPropertyChanged(() => ConfigurableIns);
                    }).AsActive(ProportionalCoefficient).AsActive(DerivativeTime);
                case PidControllerType.PID:
                    return new SwitchVisibilityAndIsActiveCommand(_configurableIns, ControllerType.CommandCreator, context, () =>
                    {
                        OnPropertyChanged(() => ConfigurableIns);
                    }).AsActive(ProportionalCoefficient).AsActive(IntegralTime).AsActive(DerivativeTime);
            }
            return null;
        }

        // Returns the live list, not a copy.
        public override IEnumerable<IVisualInPoint> ConfigurableIns => _configurableIns;

        public VisualCircuitryEnumParameter<PidControllerType> ControllerType { get; private set; }
        public VisualCircuityParameter<bool> AntiWindUp { get; private set; }
        public VisualCircuityParameter<double> LowerLimit { get; private set; }
        public VisualCircuityParameter<double> UpperLimit { get; private set; }

        // Indexes 0 and 1 (setpoint and input) get only a datatype restriction. Indexes 2 to 4 are
        // editable, with true passed for the proportional coefficient and false for the two time
        // constants. Any other index, such as 5 for reset, gets a plain VisualInPoint with no type
        // list.
        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            switch (index)
            {
                case 0:
                case 1:
                    return new TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, _allowedTypes);
                case 2:
                    return new EditableVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, true, _allowedTypes)
                    {
                        Description = ElementText.PidControllerElementProportionalFactorInPointDescription
                    };
                case 3:
                    return new EditableVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, false, _allowedTypes)
                    {
                        Description = ElementText.PidControllerElementTimeConstantIntegralInPointDescription
                    };                
                case 4:
                    return new EditableVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, false, _allowedTypes)
                    {
                        Description = ElementText.PidControllerElementTimeConstantDifferentialInPointDescription
                    };
                default:
                    return new VisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this);
            }
        }

        // Every out point takes the same datatype list as the inputs.
        protected override IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
        {
            return new TypeRestrictedVisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this, _allowedTypes);
        }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.PidControllerElementOutPointName;
        }

        // Builds a fresh element with a new runtime. Clone copies the parameter values afterwards.
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new PidControllerElement(nameProvider());
        }

        // Names follow the fixed index layout. Any index above 5 gets an empty string.
        protected override string InPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.PidControllerElementSetpointPointName;
                case 1:
                    return ElementText.PidControllerElementInPointName;
                case 2:
                    return ElementText.PidControllerElementProportionalFactorInPointName;
                case 3:
                    return ElementText.PidControllerElementTimeConstantIntegralInPointName;
                case 4:
                    return ElementText.PidControllerElementTimeConstantDifferentialInPointName;
                case 5:
                    return ElementText.PidControllerElementResetInPointName;
                default:
                    return string.Empty;
            }
        }

        // Same index layout as InPointNameProvider. Any other index gets an empty string.
        protected override string InPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.PidControllerElementSetpointPointShortName;
                case 1:
                    return ElementText.PidControllerElementInPointShortName;
                case 2:
                    return ElementText.PidControllerElementProportionalFactorInPointShortName;
                case 3:
                    return ElementText.PidControllerElementTimeConstantIntegralInPointShortName;
                case 4:
                    return ElementText.PidControllerElementTimeConstantDifferentialInPointShortName;
                case 5:
                    return ElementText.PidControllerElementResetInPointShortName;
                default:
                    return string.Empty;
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.PidControllerElementOutPointShortName;
        }

        // These index lookups must match the layout used by CreateInPoint and both name providers.
        public IVisualInPoint Setpoint => Ins[0];
        public IVisualInPoint In => Ins[1];
        public IVisualInPoint ProportionalCoefficient => Ins[2];
        public IVisualInPoint IntegralTime => Ins[3];
        public IVisualInPoint DerivativeTime => Ins[4];
        public IVisualInPoint Reset => Ins[5];
        public IVisualOutPoint Out => Outs[0];
        
        // The two inputs whose datatypes are checked in ValidateDatatype.
        private IVisualInPoint[] TypedIns => new[] { In, Setpoint };

        // The datatype argument is ignored. The name comes from Names.New over the layout's
        // current elements.
        public static IVisualElement Create(Layout layout, Datatype _)
        {
            return new PidControllerElement(Names.New<PidControllerElement>(layout.Elements));
        }
        // The answer comes from MappedPoints, which couples In and Setpoint.
        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints _inOutMapping;
        // Built on first access from the runtime context's DatapointTypeManager, mapping In and
        // Setpoint, then reused.
        private MappedPoints MappedPoints
        {
            get
            {
                if (_inOutMapping == null)
                {
                    _inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, null, In, Setpoint);
                }

                return _inOutMapping;
            }
        }

        // Only the point is forwarded; info is not used here.
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }

        // Only linked inputs among In and Setpoint are validated. If neither is linked, validation
        // runs over an empty sequence.
        public override void ValidateDatatype()
        {
            DatapointTypeFault = TypedIns.Where(i => i.IsLinked).ValidateDatatype(this);
        }

        // The base clone gets a fresh runtime through Create, so the controller type, anti-windup
        // flag and both limits are copied explicitly.
        public override IVisualElement Clone(Func<string> nameProvider)
        {
            var element = (PidControllerElement)base.Clone(nameProvider);
            element.ControllerType.Value = ControllerType.Value;
            element.AntiWindUp.Value = AntiWindUp.Value;
            element.LowerLimit.Value = LowerLimit.Value;
            element.UpperLimit.Value = UpperLimit.Value;
            return element;
        }
    }
}
