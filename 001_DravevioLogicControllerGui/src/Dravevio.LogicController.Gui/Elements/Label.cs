/*
 * Defines a text label element that takes no datatypes. The static factory fills Text with the
 * localized default name; the instance factory ignores its name provider and returns an empty
 * label.
 */
using System;
using Dravevio.LogicController.Gui.Attributes;
using System.Linq.Expressions;
using Knx.Ets.Sdk.DataTypes;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(new Datatype[] { },
        DefaultNameResourceLocation = "ElementText.LabelElementName",
        ImageResourceLocation="ElementText.LabelElement")]
    public class Label : LayoutElement
    {
        public static IVisualElement Create(Layout layout, Datatype a)
        {
            return new Label()
            {
                Text = ElementDescriptorAttribute.LocalizedDefaultName(typeof(Label))
            };
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new Label();
        }
    }
}
