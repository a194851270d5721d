/*
 * Wraps the circuitry delay element for the editor. It has a data input, a delay input and one
 * output. The delay input stores seconds but is shown and edited as an hh:mm:ss string through the
 * two converters. As in the other pass-through elements, a lazily built MappedPoints links Out to
 * In for datatype propagation. ValidateDatatype checks In against Out. During simulation, an
 * overlay text reads the runtime's remaining time each time it is evaluated.
 */
namespace Dravevio.LogicController.Gui.Elements
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Gui.Attributes;
    using Dravevio.LogicController.Gui.Extensions;
    using Dravevio.LogicController.Gui.Properties;
    using Dravevio.LogicController.Gui.Simulation;
    using Id = Dravevio.LogicController.Circuitry.Id;

    [MetaInformation(
        Title = "MetaInfo.DelayElementTitle",
        Author = "MetaInfo.DelayElementAuthor",
        Description = "MetaInfo.DelayElementDescription",
        LicenseAgreement = "MetaInfo.DelayElementLicenseAgreement",
        Keywords = "MetaInfo.DelayElementKeywords",
        Version = "1.0")]
    [ElementDescriptor(Datatype.Any, DefaultNameResourceLocation = "ElementText.DelayElementName", ImageResourceLocation = "ElementText.DelayElementImage")]
    public class DelayElement : RuntimeElement, IHasSimulationOverlayText
    {
        private MappedPoints _inOutMapping;
        private SimulationOverlayText _simulationOverlayText;

        public DelayElement(string name, Circuitry.DelayElement runtime = null)
            : base(runtime ?? new Circuitry.DelayElement(name, default(Id)))
        {

        }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.DelayElementOutPointName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new DelayElement(nameProvider(), null);
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            switch (index)
            {
                case 1:
                    // Only index 1, the delay, gets the display-converting point with its
                    // description; every other index falls back to the base point.
                    return new VisualInPointWithDifferentDisplayValue(point, InPointNameProvider(index), InPointShortNameProvider(index), this, ConvertToDisplay, ConvertFromDisplay, Value.Create(30)) 
                           { Description = Properties.ElementText.DelayElemenDelayPointDescription };

                default:
                    return base.CreateInPoint(point, index);
            }
        }

        /// <summary>
        /// Turns the edited text into a number of seconds. Empty or null text gives 0. One part is
        /// parsed as plain seconds. Two parts are read as mm:ss and three parts as hh:mm:ss. Hours
        /// are clamped to 0..99, and minutes and seconds to 0..59. For example, "1:30" gives 90,
        /// and "02:75:10" clamps the minutes to 59 and gives 10750. int.Parse throws on any part
        /// that is not numeric.
        /// </summary>
        private object ConvertFromDisplay(object value)
        {
            var str = (string)value;

            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }

            var split = str.Split(':');
            var count = split.Length;

            switch (count)
            {
                // String.Split on text that is not empty always yields at least one part, so this
                // branch and the default branch are reached only for zero parts or more than three
                // parts.
                case 0:
                    return 0;

                case 1:
                    return int.Parse(split[0]);

                case 2:
                case 3:
                    var threeValues = split.Length == 3;
                    var hours = threeValues ? int.Parse(split[0]) : 0;
                    var minutes = int.Parse(split[threeValues ? 1 : 0]);
                    var seconds = int.Parse(split[threeValues ? 2 : 1]);
                    hours = Math.Max(0, Math.Min(99, hours));
                    minutes = Math.Max(0, Math.Min(59, minutes));
                    seconds = Math.Max(0, Math.Min(59, seconds));

                    return new TimeSpan(hours, minutes, seconds).TotalSeconds;

                default:
                    return 0;
            }
        }

        private object ConvertToDisplay(object value)
        {
            // A null value is shown as zero. Convert.ToInt32 rounds a fractional number of seconds
            // to the nearest whole second before it is formatted.
            var ts = value != null ? TimeSpan.FromSeconds(Convert.ToInt32(value)) : TimeSpan.FromSeconds(0);
            // Hours come from TotalHours, so they are not wrapped at 24. For example, 90 is shown
            // as "00:01:30" and 90000 as "25:00:00".
            return string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
        }

        protected override string InPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.DelayElementInPointName;
                case 1:
                    return ElementText.DelayElemenDelayPointName;

                // Only the data input (0) and the delay input (1) exist; any other index throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override string InPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.DelayElementInPointShortName;
                case 1:
                    return ElementText.DelayElementDelayPointShortName;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.DelayElementOutPointShortName;
        }

        public static IVisualElement Create(Gui.Layout layout, Datatype a)
        {
            return new DelayElement(Names.New<DelayElement>(layout.Elements));
        }

        public IVisualInPoint In { get { return Ins[0]; } }
        public IVisualInPoint Delay { get { return Ins[1]; } }
        public IVisualOutPoint Out { get { return Outs[0]; } }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints MappedPoints
        {
            get
            {
                return _inOutMapping ?? (_inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Out, In));
            }
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }

        public override void ValidateDatatype()
        {
            var myDataType = Runtime.Context.DatapointTypeManager.GetCurrentFor(((IVisualConnectionPoint)In).Runtime);
            var nextDataType = Runtime.Context.DatapointTypeManager.GetCurrentFor(((IVisualConnectionPoint)Out).Runtime);

            DatapointTypeFault = myDataType.IsAssignableTo(nextDataType)
                ? Gui.DatapointTypeFault.Ok
                : new DatapointTypeFault(DatapointTypeFaultReasons.SubTypesOfDifferentMainTypes, myDataType.Quote(), nextDataType.Quote());
        }

        public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            // Only the data input propagates its type to the output. The delay input returns null,
            // so changing its type leaves the output alone.
            return point == In ? Out : null;
        }

        public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            return In;
        }

        public override IVisualElement Clone(Func<string> nameProvider)
        {
            var result = (DelayElement)base.Clone(nameProvider);
            // Copies the configured delay onto the clone so it keeps the same delay value.
            result.Delay.Value = Delay.Value;
            return result;
        }

        public SimulationOverlayText SimulationOverlayText
        {
            // The delegate is created once, but it reads Remaining from the typed runtime on every
            // call, so the text tracks the live simulation.
            get { return _simulationOverlayText ?? (_simulationOverlayText = new SimulationOverlayText(() => TypedRuntime<Circuitry.DelayElement>().Remaining.ToTimeSpanString())); }
        }
    }
}
