using System.Windows;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// An object that the search finds by its name (and its remark).
    /// </summary>
    public interface ISearchable : IObject
    {
        Point Position { get; }
        bool IsSearchResult { get; }
        /// <summary>
        /// Sets IsSearchResult from a match on the name, and on the remark when includeRemark is
        /// set.
        /// </summary>
        void EvaluateSearchMatch(string query, bool includeRemark);
    }
}
