/*
 * An empty message; its type is all a receiver gets.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class CreateCompositeBlockMessage : Message
    {
    }
}
