/*
 * A message with one flag, AlwaysOpenDialog, set once when it is made.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class CheckLayoutMessage : Message
    {
        public CheckLayoutMessage(bool alwaysOpenDialog)
        {
            AlwaysOpenDialog = alwaysOpenDialog;
        }

        public bool AlwaysOpenDialog { get; private set; }
    }
}
