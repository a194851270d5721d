/*
 * Shows a runtime NOT element in the editor and numbers its inputs from 1. A type change on an
 * input sets the output's type, preferring any subtyped input. Its points place no type
 * restriction on each other, and validation looks only at linked points.
 */
using System;
using System.Linq;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [MetaInformation(
       Title = "MetaInfo.NotElementTitle",
       Author = "MetaInfo.NotElementAuthor",
       Description = "MetaInfo.NotElementDescription",
       LicenseAgreement = "MetaInfo.NotElementLicenseAgreement",
       Keywords = "MetaInfo.NotElementKeywords",
       Version = "1.0")]
    [ElementDescriptor(ImageResourceLocation = "ElementText.NotElementImage", DefaultNameResourceLocation = "ElementText.NotElementName")]
    public class NotElement : RuntimeElement
    {
        /// <summary>
        /// The name is used only when no runtime is passed in.
        /// </summary>
        public NotElement(string name, Circuitry.NotElement runtime = null)
            : base(runtime ?? new Circuitry.NotElement(name))
        {
        }

        protected override string OutPointNameProvider(int index) => ElementText.NotElementOutPointName;

        protected override IVisualElement Create(Func<string> nameProvider) => new NotElement(nameProvider());

        /// <summary>
        /// The index is shifted by one, so index 0 is shown as input 1.
        /// </summary>
        protected override string InPointNameProvider(int index) => String.Format(ElementText.NotElementInPointName, index + 1);

        protected override string InPointShortNameProvider(int index) => String.Format(ElementText.NotElementInPointShortName, index + 1);

        protected override string OutPointShortNameProvider(int index) => ElementText.NotElementOutPointShortName;

        public static new IVisualElement Create(Layout layout, Datatype datatype)
        {
            var name = Names.New<NotElement>(layout.Elements);

            return new NotElement(name);
        }
        
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            // Updates that arrive on the output are ignored; only an input change sets the output
            // type.
            if (point is IVisualInPoint)
            {
                // The first input whose current type is subtyped takes priority over the reported
                // info. For example, with a plain first input and a subtyped second, the output
                // takes the second input's type.
                var correctInfo = 
                    Ins
                        .Select(inPoint => Runtime.Context.DatapointTypeManager.GetCurrentFor(inPoint.Runtime))
                        .FirstOrDefault(typeInfo => typeInfo.IsSubtyped);

                var relevantOut = Outs.First();

                // With no subtyped input, the output takes the type that was just reported.
                if (correctInfo != null) relevantOut.UpdateCurrentDataType(correctInfo);
                else relevantOut.UpdateCurrentDataType(info);
            }
        }
        
        /// <summary>
        /// No point on this element restricts another's type.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        public override void ValidateDatatype()
        {
            // Unlinked inputs and outputs are left out of the check.
            DatapointTypeFault = Ins.Where (i => i.IsLinked).Cast <IVisualConnectionPoint>()
            .Concat (Outs.Where (o => o.IsLinked)).ValidateDatatype (this);
        }
    }
}
