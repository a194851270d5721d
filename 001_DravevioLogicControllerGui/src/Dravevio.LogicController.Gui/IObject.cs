using System.ComponentModel;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// An object of the layout that can be selected, cut and found by its name.
    /// </summary>
    public interface IObject : IId, INotifyPropertyChanged
    {
        string Name { get; set; }
        bool IsSelected { get; set; }
        bool IsCut { get; set; }
        bool IsEditMode { get; set; }
    }
}
