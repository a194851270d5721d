/*
 * A Message subclass that carries no data; its type alone is the content.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class EnableSaveMessage : Message
    {
    }
}
