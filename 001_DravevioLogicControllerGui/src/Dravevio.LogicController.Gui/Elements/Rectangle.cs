/*
 * Provides a layout-only rectangle element that supports no datatypes. It starts at eight by six
 * raster cells. Both Create methods ignore their arguments and return a new rectangle of that
 * default size.
 */
using System;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(new Datatype[] { }, ImageResourceLocation = "ElementText.RectangleElement", DefaultNameResourceLocation = "ElementText.RectangleElementName")]
    public class Rectangle : LayoutElement
    {
        public Rectangle()
        {
            Width = 8*Raster.Size;
            Height = 6*Raster.Size;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new Rectangle();
        }

        public static IVisualElement Create(Layout layout, Datatype a)
        {
            return new Rectangle();
        }
    }
}
