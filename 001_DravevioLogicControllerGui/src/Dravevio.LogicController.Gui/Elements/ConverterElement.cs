/*
 * Presents a value converter in the circuit editor with three in points: the input at index 0, an
 * editable factor at 1 and an editable offset at 2. Each in point, and the single out point, is
 * limited to one shared set of integer and float datatypes plus Any. Factor and Offset are exposed
 * as configurable ins, while a datatype change on a point triggers nothing and no point restricts
 * another's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [MetaInformation(
        Title = @"MetaInfo.ConverterElementTitle",
        Author = @"MetaInfo.ConverterElementAuthor",
        Description = @"MetaInfo.ConverterElementDescription",
        LicenseAgreement = @"MetaInfo.ConverterElementLicenseAgreement",
        Keywords = @"MetaInfo.ConverterElementKeywords",
        Version = @"1.0")]
    [ElementDescriptor(new Datatype[] { }, DefaultNameResourceLocation = @"ElementText.ConverterElementName", ImageResourceLocation = @"ElementText.ConverterElementImage")]
    public partial class ConverterElement : RuntimeElement
    {
        // Shared by every in and out point, so adding a datatype here opens it on all of them at
        // once.
        private readonly Datatype[] _allowedTypes = { Datatype.OneByteUnsigned, Datatype.OneByteSigned, Datatype.TwoByteUnsigned, Datatype.TwoByteSigned, Datatype.TwoByteFloat, Datatype.FourByteUnsigned, Datatype.FourByteSigned, Datatype.FourByteFloat, Datatype.Any };

        // The single out point has one fixed name whatever the index.
        protected override string OutPointNameProvider(int index)
        {
            return ElementText.ConverterElementOutPointName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new ConverterElement(nameProvider(), null);
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // Any index from 2 up builds an offset point, so only 0 and 1 are handled specially.
            switch (index)
            {
                case 0:
                    return new TypeRestrictedVisualInPoint(point, ElementText.ConverterElementInputPointName, ElementText.ConverterElementInputPointShortName, this, _allowedTypes) { };
                case 1:
                    // Factor and offset are built the same way, with the true flag and the shared
                    // types, and differ only in name and description.
                    return new EditableVisualInPoint(point, ElementText.ConverterElementFactorPointName, ElementText.ConverterElementFactorPointShortName, this, true,
                                                     _allowedTypes)
                               {Description = ElementText.ConverterElementFactorPointDescription};

                default:
                    return new EditableVisualInPoint(point, ElementText.ConverterElementOffsetPointName, ElementText.ConverterElementOffsetPointShortName, this, true,
                                                     _allowedTypes)
                               {Description = ElementText.ConverterElementOffsetPointDescription};
            }
        }

        protected override IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
        {
            return new TypeRestrictedVisualOutPoint(point, ElementText.ConverterElementOutPointName, ElementText.ConverterElementOutPointShortName, this, _allowedTypes) { };
        }

        // Left empty: a type change on one point is not passed on to the other points.
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
        }

        // Only factor and offset are listed as configurable; the input is not.
        public override IEnumerable<IVisualInPoint> ConfigurableIns { get { return new[] { Factor, Offset }; } }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.ConverterElementOutPointShortName;
        }

        public static IVisualElement Create(Layout layout, Datatype _)
        {
            return new ConverterElement(Names.New<ConverterElement>(layout.Elements));
        }

        // No state beyond the base copy needs copying, so the base result is only cast.
        public override IVisualElement Clone(Func<string> nameProvider)
        {
            return (ConverterElement)base.Clone(nameProvider);
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        // These accessors assume Ins holds the three points in the order built by CreateInPoint.
        public IVisualInPoint Input { get { return Ins[0]; } }

        public IVisualInPoint Factor { get { return Ins[1]; } }

        public IVisualInPoint Offset { get { return Ins[2]; } }
    }
}
