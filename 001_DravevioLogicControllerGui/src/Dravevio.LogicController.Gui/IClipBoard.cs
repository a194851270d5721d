/*
 * Put stores an object; Has, Get and Pop query by type.
 */
namespace Dravevio.LogicController.Gui
{
    public interface IClipBoard
    {
        void Put(object thisOne);
        bool Has<T>();
        T Get<T>();
        T Pop<T>();
        void DiscardMe();
    }
}
