/*
 * Follows the selection through DisplayHelpMessage on the message bus and shows the title and
 * description from the meta information of the one selected item. Any other count of items, or an
 * item of no handled kind, leads to no title and the no-help text. ShowManual opens the manual
 * through the shell and is enabled only while that file exists.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// Describes the element selected on the worksheet or in the toolbox
    /// </summary>
    public class HelpViewModel : ViewModelBase
    {
        private readonly IHelpPath _helpPath;
        private string _title;
        /// <summary>
        /// Shown until the first message arrives.
        /// </summary>
        private string _text = ErrorText.NoHelpForCurrentSelection;

        public HelpViewModel(IHelpPath helpPath, IMessageBus messageBus)
        {
            _helpPath = helpPath;
            messageBus.Register<DisplayHelpMessage>(message => Show(message.Items.ToList()));
        }

        private void Show(IList<object> items)
        {
            // Only exactly one item can give help. For example, two selected elements produce
            // null, and Show then clears Title and shows the no-help text.
            var metaInfo = items.Count != 1 ? null
                : items[0] is IVisualElement ? ((IVisualElement)items[0]).MetaInfo
                : items[0] is ToolboxCompositeItem ? ((ToolboxCompositeItem)items[0]).Descriptor.MetaInfo
                : items[0] is ToolboxItem ? MetaInformationStore.Get(((ToolboxItem)items[0]).Type)
                : null;

            Title = metaInfo != null ? metaInfo.Title : null;
            // A meta info with a title but an empty description still shows the no-help text, next
            // to the title.
            Text = metaInfo != null && !string.IsNullOrEmpty(metaInfo.Description) ? metaInfo.Description : ErrorText.NoHelpForCurrentSelection;
        }

        public string Title
        {
            get { return _title; }
            private set { Set(_title, value, title => _title = title); }
        }

        public string Text
        {
            get { return _text; }
            private set { Set(_text, value, text => _text = text); }
        }

        public ICommand ShowManual
        {
            // File.Exists returns false for a null path, so the command is disabled when no manual
            // is configured.
            get { return new RelayCommand(_ => Process.Start(_helpPath.Path), _ => File.Exists(_helpPath.Path)); }
        }
    }
}
