/*
 * Wraps the circuitry modulo element for the editor. It has a dividend and a divisor input, a
 * remainder output and an error output. Both inputs and the remainder accept only numeric integer
 * or float types, or Any, while the error output is left unrestricted. MappedPoints ties the
 * remainder to every input. ValidateDatatype checks the linked inputs together with the remainder
 * whenever the remainder is linked.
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
    using Id = Dravevio.LogicController.Circuitry.Id;

    [MetaInformation(
        Title = "MetaInfo.ModuloElementTitle",
        Author = "MetaInfo.ModuloElementAuthor",
        Description = "MetaInfo.ModuloElementDescription",
        LicenseAgreement = "MetaInfo.ModuloElementLicenseAgreement",
        Keywords = "MetaInfo.ModuloElementKeywords",
        Version = "1.0")]
    [ElementDescriptor(Datatype.Any, DefaultNameResourceLocation = "ElementText.ModuloElementName", ImageResourceLocation = "ElementText.ModuloElementImage")]
    public class ModuloElement : RuntimeElement
    {
        private MappedPoints _inOutMapping;
        /// <summary>
        /// Unlike the absolute-value list, this one also admits unsigned types.
        /// </summary>
        private static readonly Datatype[] _allowedTypes = new[]
        {
            Datatype.FourByteSigned,
            Datatype.FourByteUnsigned,
            Datatype.OneByteSigned,
            Datatype.OneByteUnsigned,
            Datatype.TwoByteSigned,
            Datatype.TwoByteUnsigned,
            Datatype.FourByteFloat,
            Datatype.TwoByteFloat,
            Datatype.Any
        };

        public ModuloElement(string name, Circuitry.ModuloElement runtime = null)
            : base(runtime ?? new Circuitry.ModuloElement(name, default(Id)))
        {
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // Each input, dividend and divisor alike, gets the same type restriction.
            return new TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, _allowedTypes);
        }

        protected override IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
        {
            switch (index)
            {
                case 0:
                    return new TypeRestrictedVisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this, _allowedTypes);
                default:
                    // Any output past index 0, here the error output, is a plain point without
                    // type restriction.
                    return new VisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this);
            }
        }

        protected override string OutPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.ModuloElementRemainderPointName;

                default:
                    return ElementText.ModuloElementErrorPointName;
            }
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new ModuloElement(nameProvider(), null);
        }

        protected override string InPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.ModuloElementDividendPointName;

                default:
                    return ElementText.ModuloElementDivisorPointName;
            }
        }

        protected override string InPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.ModuloElementDividendPointShortName;

                default:
                    return ElementText.ModuloElementDivisorPointShortName;
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.ModuloElementRemainderPointShortName;

                default:
                    return ElementText.ModuloElementErrorPointShortName;
            }

        }

        public static IVisualElement Create(Gui.Layout layout, Datatype a)
        {
            return new ModuloElement(Names.New<ModuloElement>(layout.Elements));
        }

        public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            // A type change on either input is adapted on the remainder output, Outs.First().
            return Outs.First();
        }

        public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            // ReferenceEquals limits adaptation to the remainder; the error output returns null.
            if (!ReferenceEquals(point, Outs.First()))
            {
                return null; 
            }

            // Prefers the first input whose current type is already fixed and falls back to the
            // dividend. For example, with the dividend on Any and the divisor on TwoByteSigned,
            // the divisor is returned.
            return Ins.FirstOrDefault(inPoint => inPoint.CurrentDataType != Datatype.Any) ?? Ins.First();
        }

        public override void ValidateDatatype()
        {
            // Unlinked inputs are skipped, so an open input cannot raise a fault. The error output
            // is never added to the list.
            var validatees = Ins
                .Where(i => i.IsLinked)
                .Cast<IVisualConnectionPoint>()
                .ToList();

            if (Outs.First().IsLinked)
            {
                validatees.Add(Outs.First());
            }

            DatapointTypeFault = validatees.ValidateDatatype(this);
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints MappedPoints
        {
            get
            {
                // Ins.ToArray() takes a snapshot of the inputs on first access, and the mapping
                // keeps that array from then on.
                return _inOutMapping ?? (_inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Outs.First(), Ins.ToArray()));
            }
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }
    }
}
