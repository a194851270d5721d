/*
 * Bus message carrying a proposed name; IsValid is writable so a handler can report its verdict
 * back.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class ValidateElementNameMessage : Message
    {
        public ValidateElementNameMessage(string newName)
        {
            NewName = newName;
        }

        public string NewName { get; private set; }
        public bool IsValid { get; set; }
    }
}
