using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dravevio.LogicController.Gui.Extensions
{
    /// <summary>
    /// The observable collection of the editor's worksheets.
    /// </summary>
    public class MyObservableCollection<T> : ObservableCollection<T>
    {
        public MyObservableCollection()
        {
        }

        /// <summary>
        /// The list's items are copied in. Later changes to the list are not seen.
        /// </summary>
        public MyObservableCollection(List<T> items) : base(items)
        {
        }
    }
}
