/*
 * Value proxy that also exposes the parameter it edits.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using Dravevio.LogicController.Gui.Elements;

    public interface IParameterValueProxy : IValueProxy
    {
        IVisualParameter Parameter { get; }
    }
}
