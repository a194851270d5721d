using System;
using System.Linq;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// Matches the toolbox items whose name contains the filter text
    /// </summary>
    public class Filter
    {
        private readonly string _text;

        public Filter(string text)
        {
            _text = text;
        }

        public bool IsMatch(ToolboxItem item)
        {
            // A null name is skipped. The match ignores case in the current culture, and an empty
            // filter text matches every item with a non-null name.
            return new[] { item.LocalizedName, item.Title, item.NeutralDefaulName }
                .Any(name => name != null && name.IndexOf(_text, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }
    }
}
