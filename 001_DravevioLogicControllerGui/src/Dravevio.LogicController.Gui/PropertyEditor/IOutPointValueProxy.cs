/*
 * Value proxy that also exposes the out point it edits.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using Dravevio.LogicController.Gui.Elements;

    public interface IOutPointValueProxy : IValueProxy
    {
        IVisualOutPoint Point { get; }
    }
}
