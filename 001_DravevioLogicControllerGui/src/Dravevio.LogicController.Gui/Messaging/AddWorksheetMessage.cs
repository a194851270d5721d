/*
 * A message without data; its type alone is the request.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class AddWorksheetMessage : Message
    {
    }
}
