/*
 * Makes default names for new elements and worksheets. It hands a base text from the resources and
 * the existing names to UniqueNameInventor. A new layout just gets a fixed resource text.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// Invents the names of new elements, worksheets and layouts, unique among the existing ones.
    /// </summary>
    public static class Names
    {
        public static string New<T>(IEnumerable<IVisualElement> elements)
        {
            // The resource key is the type's name without its generic suffix, so a generic element
            // type looks up the same key for any type argument.
            var name = ElementInstanceNames.ResourceManager.GetString(typeof(T).GetNameWithoutGenericAppendix(), ElementInstanceNames.Culture);
            return UniqueNameInventor.Invent(name, uint.MaxValue, elements.Select(element => element.Name));
        }

        public static string NewWorksheet(IEnumerable<Worksheet> worksheets)
        {
            return UniqueNameInventor.Invent(ElementText.WorksheetName, uint.MaxValue, worksheets.Select(worksheet => worksheet.Name));
        }

        public static string NewLayoutName()
        {
            // The name is not made unique, so each new layout gets the same name.
            return ElementText.LayoutName;
        }
    }
}
