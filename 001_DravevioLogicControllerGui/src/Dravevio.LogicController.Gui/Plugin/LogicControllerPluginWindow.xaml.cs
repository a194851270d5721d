/*
 * Code-behind for the plugin window. It attaches a close-confirmation behavior wired to the
 * message bus and undo manager. On Closing, it broadcasts a layout-check message and a
 * window-closing message, then sets DialogResult to true.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Dravevio.LogicController.Gui.Behaviors;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.UndoRedo;

// ReSharper disable once CheckNamespace

namespace Dravevio.LogicController.Gui.Plugin
{
    public partial class LogicControllerPluginWindow
    {
        private readonly IMessageBus _messageBus;

        public LogicControllerPluginWindow(IMessageBus messageBus, IUndoManager undoManager)
        {
            _messageBus = messageBus;
            InitializeComponent();
            Interaction.GetBehaviors(this).Add(new CloseConfirmationBehavior { MessageBus = messageBus, UndoManager = undoManager });
            Closing += (sender, args) =>
                       {
                           // Both messages are sent from the Closing handler, so listeners run
                           // before the window actually closes.
                           _messageBus.Send(new CheckLayoutMessage(false));
                           _messageBus.Send(new WindowClosingMessage());
                           DialogResult = true;
                       };
        }

        /// <summary>
        /// Calling Close raises Closing, so closing through this command sends the same messages.
        /// </summary>
        private void CloseCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
