/*
 * Resolves the given resource key through ResourceHandler and hands the localized text to
 * DisplayNameAttribute as the display name.
 */
using System.ComponentModel;

namespace Dravevio.LogicController.Gui.PropertyEditor.Attributes
{
    public class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizableDisplayNameAttribute(string displayName)
            : base(new ResourceHandler(displayName).LocalizedText)
        {
        }
    }
}
