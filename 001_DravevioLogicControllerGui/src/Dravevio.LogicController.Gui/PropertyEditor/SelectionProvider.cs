namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System.Collections.Generic;
    using System.Linq;

    using Dravevio.LogicController.Gui.Elements;

    /// <summary>
    /// Gives what the property grid edits of a selection: the one selected object (a layout element through the wrapper
    /// that changes it by commands), or several elements of one kind as one object; nothing for anything else.
    /// </summary>
    public static class SelectionProvider
    {
        public static object Create(IList<object> selection, IPropertyGridContext context)
        {
            // A null or empty selection clears the grid.
            if (selection == null || selection.Count == 0)
            {
                return null;
            }

            if (selection.Count == 1)
            {
                var layoutElement = selection[0] as IVisualLayoutElement;
                return layoutElement != null ? new LayoutElementPropertyWrapper(layoutElement, context) : selection[0];
            }

            // Mixed runtime types give no multi-edit object, even when all of them are runtime
            // elements.
            if (selection.Select(o => o.GetType()).Distinct().Count() > 1)
            {
                return null;
            }

            // This is checked before the runtime case. An element of both kinds must get the
            // external selection, which also carries the datapoint subtype.
            if (selection.All(o => o is IVisualExternalElement))
            {
                return new SelectionExternalRuntimeObject(selection.Cast<IVisualExternalElement>().ToList(), context);
            }

            return selection.All(o => o is IVisualRuntimeElement) ? new SelectionRuntimeObject(selection.Cast<IVisualRuntimeElement>().ToList(), context) : null;
        }
    }
}
