/*
 * Makes an IValueProxy for the object passed in.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public interface IValueProxyCreator
    {
        IValueProxy Create(object forThis);
    }
}
