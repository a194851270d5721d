/*
 * Holds the search settings: the text to find, whether to search only the current worksheet, and
 * whether to include remarks.
 */
namespace Dravevio.LogicController.Gui.ViewModel
{
    public class SearchOptions : NotificationObject
    {
        private bool _onlyCurrentworkSheet;
        private bool _includeRemarks;
        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            // Each setter passes the current value, the new one and a lambda that assigns the
            // field to the base Set.
            set { Set(SearchText, value, val => _searchText = val); }
        }

        public bool OnlyCurrentworkSheet
        {
            get { return _onlyCurrentworkSheet; }
            set { Set(OnlyCurrentworkSheet, value, val => _onlyCurrentworkSheet = val); }
        }

        public bool IncludeRemarks
        {
            get { return _includeRemarks; }
            set { Set(IncludeRemarks, value, val => _includeRemarks = val); }
        }
    }
}
