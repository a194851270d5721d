/*
 * Contract for an in point. It refers to at most one link, through LinkId, whereas an out point
 * keeps a list.
 */
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// The in of a visual element.
    /// </summary>
    public interface IVisualInPoint : IVisualConnectionPoint
    {
        IInPoint RuntimeIn { get; }
        /// <summary>
        /// Read only when IsLinked is true.
        /// </summary>
        Id LinkId { get; set; }
        object Value { get; set; }
        object DisplayValue { get; set; }
        bool CanEditValue { get; }
        bool CanEditVisibility { get; set; }
        IVisualInPoint CloneForParent(IVisualRuntimeElement otherParent);
    }
}
