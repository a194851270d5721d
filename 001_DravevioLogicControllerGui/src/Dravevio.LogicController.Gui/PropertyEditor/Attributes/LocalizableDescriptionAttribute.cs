/*
 * Turns a resource key into localized text through ResourceHandler and passes it on as the
 * DescriptionAttribute text.
 */
using System.ComponentModel;

namespace Dravevio.LogicController.Gui.PropertyEditor.Attributes
{
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        public LocalizableDescriptionAttribute(string displayName)
            : base(new ResourceHandler(displayName).LocalizedText)
        {
        }
    }
}
