/*
 * Wraps a runtime subtraction element for the editor, with a minuend and a subtrahend input and a
 * difference and an overflow output. Both inputs and the difference are limited to the numeric
 * types in _allowedTypes plus Any. AdaptDataTypeFor pairs the inputs with the difference, and
 * ValidateDatatype checks the linked inputs and a linked difference together. A lazily built
 * MappedPoints over the difference and all inputs tells which points restrict a given point, and
 * it is updated on every type change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Id = Dravevio.LogicController.Circuitry.Id;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// definiert die gui anzeige bzw. die eigenschaften der subtraktion.
    /// </summary>
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.SubtractionElementName", ImageResourceLocation = "ElementText.SubtractionElementImage")]
    [MetaInformation(Title = "MetaInfo.SubtractionElementTitle", Author = "MetaInfo.SubtractionElementAuthor", Description = "MetaInfo.SubtractionElementDescription", LicenseAgreement = "MetaInfo.SubtractionElementLicenseAgreement", Keywords = "MetaInfo.SubtractionElementKeywords", Version = "1.0")]


    public class SubtractionElement : RuntimeElement
    {
        /// <summary>
        /// Created on the first read of MappedPoints and reused afterwards, so restricting-point
        /// queries and type updates share one mapping.
        /// </summary>
        private MappedPoints _inOutMapping;

        /// <summary>
        /// A new runtime subtraction element with the same name is made when none is passed.
        /// </summary>
        public SubtractionElement(string name, Circuitry.SubtractionElement runtime = null)
            : base(runtime ?? new Circuitry.SubtractionElement(name))
        {
        }

        #region Create

        /// <summary>
        /// One static list restricts both inputs and the difference output; Any lets a point stay
        /// untyped.
        /// </summary>
        private static readonly Datatype[] _allowedTypes = new[]
                                                               {
                                                                   Datatype.TwoByteUnsigned,
                                                                   Datatype.TwoByteSigned,
                                                                   Datatype.OneByteUnsigned,
                                                                   Datatype.OneByteSigned,
                                                                   Datatype.TwoByteFloat,
                                                                   Datatype.FourByteFloat,
                                                                   Datatype.FourByteUnsigned,
                                                                   Datatype.FourByteSigned,
                                                                   Datatype.Any,
                                                               };

        /// <summary>
        /// liefert ein eingangspunkt der anzeigen tut typisiert nach integer.
        /// </summary>
        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // The minuend and the subtrahend get the same restriction.
            return new TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, _allowedTypes);
        }

        /// <summary>
        /// liefert einen ausgangspunkt der anzeigen tut der nach integer typisiert ist.
        /// </summary>
        protected override IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
        {
            // Only the difference at index 0 is restricted; the overflow output is a plain out
            // point.
            if (index == 0)
            {
                return new TypeRestrictedVisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this, _allowedTypes);
            }
            return new VisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this);
        }

        /// <summary>
        /// liefert einen bestimmten ausgangspunktname.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            // Index 0 is the difference; any other index gives the overflow name without throwing.
            if (index == 0)
            {
                return ElementText.SubtractionElementDifferencePointName;
            }
            return ElementText.SubtractionElementOverflowPointName;
        }

        /// <summary>
        /// liefert eine neue subtraction instanz.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new SubtractionElement(nameProvider());
        }

        /// <summary>
        /// liefert einen bestimmten eingangspunktname.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            // Index 0 is the minuend; every other index is named subtrahend.
            if (index == 0)
            {
                return ElementText.SubtractionElementMinuendPointName;
            }
            return ElementText.SubtractionElementSubtrahendPointName;
        }

        /// <summary>
        /// liefert einen bestimmten eingangspunktkurzart.
        /// </summary>
        protected override string InPointShortNameProvider(int index)
        {
            if (index == 0)
            {
                return ElementText.SubtractionElementMinuendPointShortName;
            }
            return ElementText.SubtractionElementSubtrahendPointShortName;
        }

        /// <summary>
        /// liefert eine bestimmter ausgangspunktart.
        /// </summary>
        protected override string OutPointShortNameProvider(int index)
        {
            // Follows the same index split as OutPointNameProvider, so the long and short names of
            // one output agree.
            if (index == 0)
            {
                return ElementText.SubtractionElementDifferencePointShortName;
            }
            return ElementText.SubtractionElementOverflowPointShortName;
        }

        /// <summary>
        /// erzeugt eine subtraction mit standartdatentypen.
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            // Names.New picks the name from the layout's existing elements, and the constructor
            // creates the runtime.
            return new SubtractionElement(Names.New<SubtractionElement>(layout.Elements));
        }

        #endregion

        #region Implementation of IRestrictSelectableDataTypes

        /// <summary>
        /// liefert den ausgangspunkt.
        /// </summary>
        public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            // Any input maps to the difference output.
            return Outs.First();
        }

        /// <summary>
        /// liefert den eingangspunkt.
        /// </summary>
        public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            // Only the difference has a partner input, and for overflow null is returned. For
            // example, a minuend of Any and a subtrahend of TwoByteSigned returns the subtrahend;
            // if both are Any, the minuend is returned.
            if (point == Outs.First())
            {
                return Ins.FirstOrDefault(inPoint => inPoint.CurrentDataType != Datatype.Any) ?? Ins.First();
            }
            return null;
        }

        /// <summary>
        /// validiert den datentyp auf bauteilebene.
        /// </summary>
        public override void ValidateDatatype()
        {
            // Only linked inputs are checked, so an unconnected Any input raises no fault.
            var points = Ins.Where(i => i.IsLinked).ToList().Cast<IVisualConnectionPoint>().ToList();
            // The difference joins the check only when it is linked; overflow is never part of it.
            if (Outs.First().IsLinked)
                points.Add(Outs.First());
            // The result over the collected points is stored in DatapointTypeFault.
            DatapointTypeFault = points.ValidateDatatype(this);
        }

        #endregion

        #region Implementation of ITypeRestrictingElement

        /// <summary>
        /// holt die kontrollierenden punkte.
        /// </summary>
        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            // Answered by the shared mapping over the difference and all inputs.
            return MappedPoints.Points(forThis);
        }

        /// <summary>
        /// holen die mapped points
        /// </summary>
        private MappedPoints MappedPoints
        {
            get
            {
                // Built on first access from the runtime context's type manager, the first output
                // and an array of the current inputs.
                if (_inOutMapping == null)
                    _inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Outs.First(), Ins.ToArray());
                return _inOutMapping;
            }
        }

        /// <summary>
        /// datentyp wurde geändert.
        /// </summary>
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            // Each type change is forwarded to the mapping so that later
            // GetTypeRestrictingPointsFor calls see it.
            MappedPoints.UpdateFor(point);
        }

        #endregion
    }
}
