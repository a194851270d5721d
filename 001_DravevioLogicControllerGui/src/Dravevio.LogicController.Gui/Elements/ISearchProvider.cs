using System.Collections.Generic;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// Finds the objects that match a query.
    /// </summary>
    public interface ISearchProvider
    {
        /// <summary>
        /// When withDescription is set, the remark is matched as well as the name.
        /// </summary>
        IEnumerable<ISearchable> Search(string query, bool withDescription);
    }
}
