/*
 * Reads the zoom from EditorSettings but writes it only by sending a ZoomFactorMessage, so the
 * change takes effect when a handler updates the settings.
 */
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// The zoom the user picks; the editor applies it to the settings
    /// </summary>
    public class ZoomViewModel : ViewModelBase
    {
        private readonly EditorSettings _editorSettings;
        private readonly IMessageBus _messageBus;

        public ZoomViewModel(EditorSettings editorSettings, IMessageBus messageBus)
        {
            _editorSettings = editorSettings;
            _messageBus = messageBus;
            RegisterRedirect(editorSettings, "CurrentZoom");
        }

        public int CurrentZoom
        {
            get { return _editorSettings.CurrentZoom; }
            // The value is not stored here; the getter keeps returning the old zoom until
            // EditorSettings.CurrentZoom changes.
            set { _messageBus.Send(new ZoomFactorMessage(value)); }
        }
    }
}
