/*
 * Visual base for calendar-style elements with four inputs (start, end, active, whole time) and
 * one output; subclasses supply `AllowedTypes`. Input points get localized long and short names by
 * position, and the third input gets a default value of true. The `Start`, `End`, `Active` and
 * `WholeTime` accessors read `Ins` by position, so they work only after the base class has filled
 * `Ins`. When any point's datatype changes, a mapper over `Start` and `End` updates the inputs.
 * Datatype validation looks only at those two points, and only while they are linked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.RuntimeData;

namespace Dravevio.LogicController.Gui.Elements
{
    public abstract class CalendarElement : RuntimeElement
    {
        /// <summary>
        /// Built on the first `DataTypeUpdated` call and reused afterwards, so it always maps the
        /// `Start` and `End` points that existed at that time.
        /// </summary>
        InPointDatatypeMapper _inDatatypeMapper;

        protected CalendarElement(IElement runtime)
            : base(runtime)
        {
        }

        /// <summary>
        /// Always true, so this element family reports that it uses a custom parameter configurator
        /// instead of the default one.
        /// </summary>
        public override bool UsesCustomParameterConfigurator
        {
            get { return true; }
        }

        protected abstract Datatype[] AllowedTypes { get; }

        /// <summary>
        /// Index 2 is the active input and gets a default value; every other index gets a plain
        /// point. Every created input lets the user edit its visibility.
        /// </summary>
        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            if (index < 2)
            {
                return new VisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this)
                           {
                               CanEditVisibility = true
                           };
            }
            if (index == 2)
            {
                // The active input defaults to true, boxed in the point's own datatype, so an
                // unconnected active pin keeps the element enabled.
                return new VisualInPointWithSpecificDefaulValue(
                    point,
                    InPointNameProvider(index),
                    InPointShortNameProvider(index),
                    this,
                    Value.Create<bool>(true, point.DataType))
                           {
                               Description = ElementText.DelayElemenDelayPointDescription,
                               CanEditVisibility = true
                           };
            }
            return new VisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this)
                       {
                           CanEditVisibility = true
                       };
        }

        /// <summary>
        /// Every output index gets the same name, because these elements have a single output.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {

            return ElementText.SimpleCalendarElementOutPointName;

        }

        /// <summary>
        /// Indices 0 to 3 map to start, end, active and whole time. `CreateInPoint` calls this for
        /// every runtime input, so a runtime with a fifth input throws
        /// `ArgumentOutOfRangeException` while the element is being built.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.SimpleCalendarElementStartPointName;
                case 1:
                    return ElementText.SimpleCalendarElementEndPointName;
                case 2:
                    return ElementText.SimpleCalendarElementActivePointName;
                case 3:
                    return ElementText.SimpleCalendarElementWholeTimePointName;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Same index mapping as `InPointNameProvider`, including the throw for any index above 3.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.SimpleCalendarElementStartPointShortName;
                case 1:
                    return ElementText.SimpleCalendarElementEndPointShortName;
                case 2:
                    return ElementText.SimpleCalendarElementActivePointShortName;
                case 3:
                    return ElementText.SimpleCalendarElementWholeTimePointShortName;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.SimpleCalendarElementOutPointShortName;
        }

        /// <summary>
        /// These positional accessors assume the runtime exposes at least four inputs and one
        /// output; with fewer, the collection indexer throws.
        /// </summary>
        public IVisualOutPoint Out
        {
            get { return Outs[0]; }
        }

        public IVisualInPoint Start
        {
            get { return Ins[0]; }
        }

        public IVisualInPoint End
        {
            get { return Ins[1]; }
        }

        public IVisualInPoint Active
        {
            get { return Ins[2]; }
        }

        public IVisualInPoint WholeTime
        {
            get { return Ins[3]; }
        }


        /// <summary>
        /// The arguments are ignored: any datatype change re-runs the mapper over the inputs as a
        /// whole, not just over the point that changed.
        /// </summary>
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            if (_inDatatypeMapper == null)
                _inDatatypeMapper = new InPointDatatypeMapper(Runtime.Context.DatapointTypeManager, Start, End);

            _inDatatypeMapper.UpdateIns();
        }

        public override void ValidateDatatype()
        {
            // Active and WholeTime are never validated, and an unlinked Start or End is filtered
            // out. With neither linked, the empty sequence is validated.
            var pointsToValidate = new List<IVisualConnectionPoint>(){Start,End};
            DatapointTypeFault = pointsToValidate.Where(i=>i.IsLinked).ValidateDatatype(this);
        }
    }
}
