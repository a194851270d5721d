/*
 * Bus message for searching: one constructor starts a new search from SearchOptions, the other
 * carries only an action for moving through results or cancelling.
 */
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class SearchMessage : Message
    {
        public enum SearchAction
        {
            NewSearch,
            NextResult,
            PreviousResult,
            CancelSearch
        }

        public SearchMessage(SearchOptions options)
        {
            Action = SearchAction.NewSearch;
            Query = options.SearchText;
            OnlyCurrentWorksheet = options.OnlyCurrentworkSheet;
            WithDescriptions = options.IncludeRemarks;
        }

        /// <summary>
        /// Only Action is set here, so Query stays null and both flags stay false.
        /// </summary>
        public SearchMessage(SearchAction action)
        {
            Action = action;
        }

        public SearchAction Action { get; private set; }
        public string Query { get; private set; }
        public bool OnlyCurrentWorksheet { get; private set; }
        public bool WithDescriptions { get; private set; }
    }
}
