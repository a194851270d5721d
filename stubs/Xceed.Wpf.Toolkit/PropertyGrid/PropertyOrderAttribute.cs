// Stands in for the Extended WPF Toolkit's attribute that orders the properties of a property grid.
namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }
}
