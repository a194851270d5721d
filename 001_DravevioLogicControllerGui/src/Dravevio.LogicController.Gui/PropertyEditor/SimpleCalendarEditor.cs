/*
 * Property grid editor that returns a new SimpleCalendarControl for each property item, whatever
 * that item holds.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System.Windows;
    using Dravevio.LogicController.Gui.Controls;
    using Dravevio.LogicController.Gui.PropertyEditor.Editors;
    using Xceed.Wpf.Toolkit.PropertyGrid;
    using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

    public class SimpleCalendarEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            return new SimpleCalendarControl();
        }
    }
}
