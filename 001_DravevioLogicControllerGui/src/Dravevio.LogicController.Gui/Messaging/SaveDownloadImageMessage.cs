/*
 * Bus message carrying one file name, set once and exposed read-only through FileName.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class SaveDownloadImageMessage : Message
    {
        public SaveDownloadImageMessage(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
