/*
 * Layout line element with a stroke thickness that defaults to 2 and an initial size of 8 by 6
 * raster units. Its minimum width is 4 raster units and its minimum height is a fixed 10.
 */
namespace Dravevio.LogicController.Gui.Elements
{
  using System;
  using Dravevio.LogicController.Gui.Attributes;

  [ElementDescriptor(new Datatype[] { }, ImageResourceLocation = "ElementText.LineElement", DefaultNameResourceLocation = "ElementText.LineElementName")]
  public class Line : LayoutElement
  {
    private double _strokeThickness = 2;

    public Line()
    {
      Width = 8 * Raster.Size;

      Height = 6 * Raster.Size;
    }

    public double Thickness
    {
      get { return _strokeThickness; }
      set
      {
        Set(_strokeThickness, value, thickness => { _strokeThickness = thickness; }, null, "Thickness");
      }
    }

    public override double MinWidth
    {
      get { return 4 * Raster.Size; }
    }

    public override double MinHeight
    {
      // Unlike MinWidth, this value is not scaled by Raster.Size.
      get { return 10; }
    }

    public static IVisualElement Create(Layout layout, Datatype a)
    {
      // Lines made from the palette get the localized default name as their text.
      return new Line { Text = ElementDescriptorAttribute.LocalizedDefaultName(typeof(Line)) };
    }

    protected override IVisualElement Create(Func<string> nameProvider)
    {
      // This overload leaves Text empty; Clone in LayoutElement copies the text, rotation and
      // remark afterwards.
      return new Line();
    }
  }
}
