/*
 * Wraps a runtime staircase light element for the editor, with a trigger, an on-time and a
 * retrigger input and one output. The on-time input defaults to 180 and the retrigger input
 * defaults to true, and Clone carries the on-time value over to the copy. Type checking and type
 * mapping involve only the trigger and the output, through a lazily built MappedPoints that is
 * updated on each type change. For simulation, an overlay text shows the runtime's remaining time,
 * which is read through a delegate rather than stored.
 */
using System;
using System.ComponentModel;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.Simulation;
using Id = Dravevio.LogicController.Circuitry.Id;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// definiert die gui anzeige bzw. die eigenschaften der einschaltdauerverlängerung
    /// </summary>
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.StaircaseLightElementName", ImageResourceLocation = "ElementText.StaircaseLightElementImage")]
    [MetaInformation(Title = "MetaInfo.StaircaseLightElementTitle", Author = "MetaInfo.StaircaseLightElementAuthor", Description = "MetaInfo.StaircaseLightElementDescription", LicenseAgreement = "MetaInfo.StaircaseLightElementLicenseAgreement", Keywords = "MetaInfo.StaircaseLightElementKeywords", Version = "1.0")]


    public class StaircaseLightElement : RuntimeElement , IHasSimulationOverlayText

    {
        /// <summary>
        /// Created on the first access of MappedPoints over Out and Trigger, then reused for all
        /// queries and updates.
        /// </summary>
        private MappedPoints _inOutMapping;

        /// <summary>
        /// Created lazily by the SimulationOverlayText property and kept after that.
        /// </summary>
        private SimulationOverlayText _simulationOverlayText;


        /// <summary>
        /// Without a runtime argument, a new runtime staircase light element of the same name is
        /// made.
        /// </summary>
        public StaircaseLightElement(string name, Circuitry.StaircaseLightElement runtime = null) :
            base(runtime ?? new Circuitry.StaircaseLightElement(name))
        {
        }

        #region Properties

        /// <summary>
        /// The single output; only index 0 is read.
        /// </summary>
        public IVisualOutPoint Out
        {
            get { return Outs[0]; }
        }

        #region Ins

        /// <summary>
        /// holt der eingangspunkt für den impuls durch den das licht das gewünschte intervall leuchtet.
        /// </summary>
        public IVisualInPoint Trigger
        {
            // The input positions are fixed: index 0 is the trigger, 1 the on-time and 2 the
            // retrigger, matching the name providers and CreateInPoint.
            get { return Ins[0]; }
        }

        /// <summary>
        /// der eingangspunkt für die zeit im sekunden.
        /// </summary>
        public IVisualInPoint OnTime
        {
            // This is the point that CreateInPoint gives a default of 180 and whose value Clone
            // copies.
            get { return Ins[1]; }
        }

        /// <summary>
        /// der eingangspunkt für das verhalten.
        /// </summary>
        public IVisualInPoint Retrigger
        {
            get { return Ins[2]; }
        }

        #endregion

        #endregion

        #region Create


        /// <summary>
        /// liefert einen bestimmten ausgangspunktname.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            // Returns the same name for any index, since there is only one output.
            return ElementText.StaircaseLightElementOutPointName;
        }

        /// <summary>
        /// liefert eine neue staircaselight instanz.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new StaircaseLightElement(nameProvider());
        }

        /// <summary>
        /// liefert bestimmte eingangspunktname.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            // Any index above 2 throws, so exactly three inputs can be named.
            switch (index)
            {
                case 0:
                    return ElementText.StaircaseLightElementTriggerPointName;
                case 1:
                    return ElementText.StaircaseLightElementTimePointName;
                case 2:
                    return ElementText.StaircaseLightElementRetriggerPointName;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// liefert bestimmte eingangspunktkurzart.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            // Uses the same index order as InPointNameProvider, so the long and short names of one
            // input always match.
            switch (index)
            {
                case 0:
                    return ElementText.StaircaseLightElementTriggerPointShortName;
                case 1:
                    return ElementText.StaircaseLightElementTimePointShortName;
                case 2:
                    return ElementText.StaircaseLightElementRetriggerPointShortName;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// liefert bestimmte ausgangspunktart.
        /// </summary>
        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.StaircaseLightElementOutPointShortName;
        }

        /// <summary>
        /// erzeugt eine neue staircaselight mit standartdatentypen.
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            return new StaircaseLightElement(Names.New<StaircaseLightElement>(layout.Elements));
        }

        /// <summary>
        /// liefert spezielle eingangspunkte.
        /// </summary>
        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // The on-time input gets a default of 180, created in the point's own data type, plus
            // a description text.
            if (index == 1)
            {
                return new VisualInPointWithSpecificDefaulValue(point, InPointNameProvider(index),
                                                                InPointShortNameProvider(index), this,
                                                                Value.Create<int>(180, point.DataType))
                           {Description = ElementText.DelayElemenDelayPointDescription};
            }
            // The retrigger input defaults to true.
            if (index == 2)
            {
                return new VisualInPointWithSpecificDefaulValue(point, InPointNameProvider(index),
                                                                InPointShortNameProvider(index), this, Value.Create(true))
                {Description = ElementText.StaircaseLightElemenRetriggerPointDescription};
            }
            // The trigger at index 0, and any other index, uses the base in point.
            return base.CreateInPoint(point, index);
        }

        /// <summary>
        /// klont das element.
        /// </summary>
        public override IVisualElement Clone(Func<string> nameProvider)
        {
            // The cast expects base.Clone to return a StaircaseLightElement.
            var clone = (StaircaseLightElement)base.Clone(nameProvider);
            // Copies this element's on-time value onto the clone, so the clone carries it instead
            // of whatever its own input holds.
            clone.OnTime.Value = OnTime.Value;
            return clone;
        }

        #endregion

        #region Implementation of IRestrictSelectableDataTypes

        /// <summary>
        /// validiert den datentyp auf bauteilebene.
        /// </summary>
        public override void ValidateDatatype()
        {
            // Only Trigger and Out are validated, whether or not they are linked; OnTime and
            // Retrigger take no part in the type check.
            DatapointTypeFault = new IVisualConnectionPoint[] { Trigger, Out }.ValidateDatatype(this);
        }

        #endregion

        #region Implementation of ITypeRestrictingElement

        /// <summary>
        /// holt die punkte die denn datentyp dieses punkts beeinflussen bzw. den datentyp vorgeben.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            // Delegates to the mapping over Out and Trigger.
            return MappedPoints.Points(forThis);
        }

        /// <summary>
        /// holt die mapped points.
        /// </summary>
        private MappedPoints MappedPoints
        {
            get
            {
                // Built on first use from the runtime context's type manager, with Out as the
                // output and Trigger as the only input.
                if (_inOutMapping == null)
                    _inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Out, Trigger);
                return _inOutMapping;
            }
        }

        /// <summary>
        /// datentyp wurde geändert.
        /// </summary>
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            // Forwards each type change to the mapping so that later restricting-point queries
            // reflect it.
            MappedPoints.UpdateFor(point);
        }

        #endregion

        #region Implementation of IHasSimulationOverlayText



        /// <summary>
        /// liefert den SimulationOverlayText.
        /// </summary>
        public SimulationOverlayText SimulationOverlayText
        {
            get 
            {
                // Created once, on first access; each time the delegate is invoked, it reads
                // Remaining from the typed runtime and formats it with ToTimeSpanString.
                return _simulationOverlayText ?? (_simulationOverlayText = new SimulationOverlayText(() => (TypedRuntime<Circuitry.StaircaseLightElement>().Remaining).ToTimeSpanString())); 
            }
        }

        #endregion
    }
}
