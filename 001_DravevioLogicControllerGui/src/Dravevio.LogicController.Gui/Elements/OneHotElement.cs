/*
 * Shows a runtime one-hot logic element in the editor and numbers its inputs from 1. When an
 * input's type changes, the output takes the type of the first subtyped input, or otherwise the
 * reported type. Its points do not restrict each other's types, and only linked points are
 * validated.
 */
using System;
using System.Linq;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(ImageResourceLocation = "ElementText.OneHotElementImage", DefaultNameResourceLocation = "ElementText.OneHotElementName")]
    public class OneHotElement : LogicElement
    {
        /// <summary>
        /// The name is used only when no runtime is supplied.
        /// </summary>
        public OneHotElement(string name, Circuitry.OneHotElement runtime = null)
            : base(runtime ?? new Circuitry.OneHotElement(name))
        {
        }

        protected override string OutPointNameProvider(int index) => ElementText.OneHotElementOutPointName;

        protected override IVisualElement Create(Func<string> nameProvider) => new OneHotElement(nameProvider());

        /// <summary>
        /// Index 0 is shown as input 1.
        /// </summary>
        protected override string InPointNameProvider(int index) => String.Format(ElementText.OneHotElementInPointName, index + 1);

        protected override string InPointShortNameProvider(int index) => String.Format(ElementText.OneHotElementInPointShortName, index + 1);

        protected override string OutPointShortNameProvider(int index) => ElementText.OneHotElementOutPointShortName;

        /// <summary>
        /// The datatype argument is ignored.
        /// </summary>
        public static new IVisualElement Create(Layout layout, Datatype datatype)
        {
            var name = Names.New<OneHotElement>(layout.Elements);

            return new OneHotElement(name);
        }
        
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            // A change reported on the output does nothing here.
            if (point is IVisualInPoint)
            {
                // A subtyped input type wins over the reported info. For example, if the third
                // input is the first one that is subtyped, the output gets its type.
                var correctInfo = 
                    Ins
                        .Select(inPoint => Runtime.Context.DatapointTypeManager.GetCurrentFor(inPoint.Runtime))
                        .FirstOrDefault(typeInfo => typeInfo.IsSubtyped);

                var relevantOut = Outs.First();

                // Without any subtyped input, the output simply copies the reported type.
                if (correctInfo != null) relevantOut.UpdateCurrentDataType(correctInfo);
                else relevantOut.UpdateCurrentDataType(info);
            }
        }
        
        /// <summary>
        /// The element's points impose no type restriction on each other.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        public override void ValidateDatatype()
        {
            // Only linked points take part in validation.
            DatapointTypeFault = Ins.Where (i => i.IsLinked).Cast <IVisualConnectionPoint>()
            .Concat (Outs.Where (o => o.IsLinked)).ValidateDatatype (this);
        }
    }
}
