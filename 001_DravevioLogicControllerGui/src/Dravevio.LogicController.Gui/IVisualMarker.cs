using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// An in or out marker: a named end that stands for a link between markers of the same name.
    /// </summary>
    public interface IVisualMarker : IVisualRuntimeElement
    {
        IVisualConnectionPoint ConnectionPoint { get; }
    }
}
