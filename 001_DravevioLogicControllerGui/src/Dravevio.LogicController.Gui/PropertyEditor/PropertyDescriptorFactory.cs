/*
 * Picks, for a selected object, what the property grid shows in its place. The tests run in a
 * fixed order and the first match wins, so the marker and calendar element classes are tried
 * before the broader runtime element, layout element and link interfaces. The marker history and
 * datatype provider go only to the marker descriptors.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using Dravevio.LogicController.Gui.Elements;

    /// <summary>
    /// Makes the descriptor of the common properties (name, remark, text, markers, calendar settings) of a selection.
    /// </summary>
    public static class PropertyDescriptorFactory
    {
        public static object Create(object selected, IPropertyGridContext context, IMarkerHistory markerHistory, IDatatypeQueryProvider datatypeProvider)
        {
            if (selected is SelectionRuntimeObject)
            {
                return new MultiRuntimeElementPropertyDescriptor((SelectionRuntimeObject)selected);
            }

            if (selected is InMarkerElement)
            {
                return new InMarkerElementPropertyDescriptor((InMarkerElement)selected, context, markerHistory, datatypeProvider);
            }

            if (selected is OutMarkerElement)
            {
                return new OutMarkerElementPropertyDescriptor((OutMarkerElement)selected, context, markerHistory, datatypeProvider);
            }

            if (selected is CalendarElement)
            {
                return new CalendarElementPropertyDescriptor((CalendarElement)selected, context);
            }

            if (selected is IVisualRuntimeElement)
            {
                return new RuntimeElementPropertyDescriptor((IVisualRuntimeElement)selected, context);
            }

            if (selected is IVisualLayoutElement)
            {
                return new LayoutElementPropertyDescriptor((IVisualLayoutElement)selected, context);
            }

            if (selected is IVisualLink)
            {
                return new LinkPropertyDescriptor((IVisualLink)selected, context);
            }

            // Any other object is returned unchanged for the grid to show as it is; null stays
            // null.
            return selected;
        }

        /// <summary>
        /// Adds nothing to its base; it gives the factory a concrete type for layout elements.
        /// </summary>
        private class LayoutElementPropertyDescriptor : LayoutElementPropertyDescriptorBase
        {
            public LayoutElementPropertyDescriptor(IVisualLayoutElement element, IPropertyGridContext context)
                : base(element, context)
            {
            }
        }
    }
}
