// Stands in for the Extended WPF Toolkit's editor contract of the property grid: makes the control that edits one property.
namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    using System.Windows;

    public interface ITypeEditor
    {
        FrameworkElement ResolveEditor(PropertyItem propertyItem);
    }
}
