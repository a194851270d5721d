/*
 * An AND gate for the visual editor that wraps a runtime AndElement. It supplies localized pin
 * names, with inputs numbered from one. When an input's data type changes, it passes a type on to
 * its output. It adds no type restrictions between points and validates only linked points. The
 * static Create factory names a new gate so that it is unique among a layout's elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.ViewModel;
using RuntimeAndElement = Dravevio.LogicController.Circuitry.AndElement;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.AndElementName", ImageResourceLocation = "ElementText.AndElement")]
    public class AndElement : LogicElement
    {
        /// <summary>
        /// With no runtime supplied, a new runtime element is built with this name. When an
        /// existing runtime is passed, name is not used.
        /// </summary>
        public AndElement(string name, RuntimeAndElement runtime = null)
            : base(runtime ?? new RuntimeAndElement(name))
        { }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.AndElementOutPointNameName;
        }

        /// <summary>
        /// Produces a fresh gate with its own new runtime element, named by the given provider.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new AndElement(nameProvider());
        }

        protected override string InPointNameProvider(int index)
        {
            // Indexes are zero-based but shown one-based, so index 0 formats as input 1.
            return string.Format(ElementText.AndElementInPointNameName, index + 1);
        }

        protected override string InPointShortNameProvider(int index)
        {
            return string.Format(ElementText.AndElementInPointShortNameName, index + 1);
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.AndElementOutPointShortNameName;
        }

        /// <summary>
        /// Only changes on input points matter here; a type change reported for the output is
        /// ignored.
        /// </summary>
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            if (point is IVisualInPoint)
            {
                // Reads the current type of each input from the runtime context's type manager. A
                // subtyped input wins over the triggering type: if input A is plain and input B is
                // subtyped, the output takes B's type even when A triggered the update.
                var subTyped = Ins.Select(inPoint => Runtime.Context.DatapointTypeManager.GetCurrentFor(inPoint.Runtime))
                                .FirstOrDefault(typeInfo => typeInfo.IsSubtyped);
                // First() throws on an empty sequence, so the gate needs at least one out point.
                // Its single output name ignores the index.
                var theOut = Outs.First();
                if (subTyped != null)
                {
                    theOut.UpdateCurrentDataType(subTyped);
                }
                else
                {
                    theOut.UpdateCurrentDataType(info);
                }
            }
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        public override void ValidateDatatype()
        {
            // Unlinked points are left out, so an unconnected pin never adds to
            // DatapointTypeFault.
            DatapointTypeFault = Ins.Where(i => i.IsLinked).Concat<IVisualConnectionPoint>(Outs.Where(o => o.IsLinked)).ValidateDatatype(this);
        }

        /// <summary>
        /// The name comes from Names.New over the layout's current elements.
        /// </summary>
        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            return new AndElement(Names.New<AndElement>(layout.Elements));
        }
    }
}
