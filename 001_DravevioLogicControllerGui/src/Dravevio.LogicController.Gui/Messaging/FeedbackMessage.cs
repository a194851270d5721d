/*
 * Bus message carrying one text, set once in the constructor and read through Text.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class FeedbackMessage : Message
    {
        public FeedbackMessage(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
