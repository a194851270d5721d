using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui
{
    public partial class Layout
    {
        /// <summary>
        /// Rolls the worksheets and both repositories (editor and runtime) back on Dispose unless applied.
        /// </summary>
        private partial class Snapshot
        {
            public Snapshot(Layout layout)
            {
                _this = layout;
                // The list is copied so Dispose can tell which worksheets were added afterwards.
                _worksheetsBefore = layout._worksheets.ToList();
                // The editor repository comes first, then the runtime layout's repository.
                _nestedSnapshots = new List<ISnapshot> { layout._repository.TakeSnapshot(), layout._layout.Repository.TakeSnapshot() };
            }
        }
    }
}
