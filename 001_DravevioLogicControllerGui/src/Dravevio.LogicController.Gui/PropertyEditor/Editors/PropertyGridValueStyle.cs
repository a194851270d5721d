/*
 * Shared margin for value controls: 5 units on the left only.
 */
using System.Windows;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
  public static class PropertyGridValueStyle
  {
    public static Thickness ValueMargin { get { return new Thickness(5, 0, 0, 0); } }
  }
}
