using System.Windows;
using System.Windows.Input;
using Dravevio.LogicController.Gui.Messaging;

// ReSharper disable once CheckNamespace

namespace Dravevio.LogicController.Gui.Plugin
{
    public partial class LogicControllerPluginWindow
    {
        private readonly IMessageBus _messageBus;

        public LogicControllerPluginWindow(IMessageBus messageBus)
        {
            _messageBus = messageBus;
            InitializeComponent();
            Closing += (sender, args) =>
                       {
                           _messageBus.Send(new CheckLayoutMessage(false));
                           _messageBus.Send(new WindowClosingMessage());
                           DialogResult = true;
                       };
        }

        private void CloseCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
