/*
 * Carries no data; receivers act on the message type alone.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class ChangeDeviceSettingsMessage : Message
    {
    }
}
