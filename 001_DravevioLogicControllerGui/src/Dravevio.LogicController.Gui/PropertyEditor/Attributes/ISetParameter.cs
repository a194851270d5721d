namespace Dravevio.LogicController.Gui.PropertyEditor.Attributes
{
    /// <summary>
    /// An operation that sets a parameter in a way of its own, named by <see cref="ParameterSetterAttribute"/>.
    /// </summary>
    public interface ISetParameter
    {
    }
}
