/*
 * Bus message carrying one image source, stored unchanged and exposed read-only through Image.
 */
using System.Windows.Media;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class DragImageMessage : Message
    {
        public DragImageMessage(ImageSource image)
        {
            Image = image;
        }

        public ImageSource Image { get; private set; }
    }
}
