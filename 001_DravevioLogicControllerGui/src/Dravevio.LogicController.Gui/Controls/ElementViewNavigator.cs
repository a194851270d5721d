/*
 * Finds the worksheet that holds a searchable item, either as an element or as a link. It makes
 * that worksheet current in the editor and then sends EnsureItemVisible for the item to the
 * message bus. If no worksheet holds the item, nothing changes.
 */
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Shows an item of the layout: opens its worksheet and has the diagram scroll to it and select it
    /// </summary>
    public class ElementViewNavigator
    {
        private readonly IMessageBus _messageBus;
        private readonly Layout _layout;
        private readonly LogicControllerEditorViewModel _editor;

        public ElementViewNavigator(IMessageBus messageBus, Layout layout, LogicControllerEditorViewModel editor)
        {
            _messageBus = messageBus;
            _layout = layout;
            _editor = editor;
        }

        public void BrinIntoView(ISearchable item)
        {
            // The cast that does not fit gives null, so each sheet is tested for both kinds of
            // item, and the first sheet that holds the item is taken.
            var worksheet = _layout.Worksheets.FirstOrDefault(sheet => sheet.Elements.Contains(item as IVisualElement) || sheet.Links.Contains(item as IVisualLink));
            if (worksheet != null)
            {
                // First throws if no worksheet view model wraps the found worksheet. The sheet is
                // switched before the message is sent, so the item is asked for on the worksheet
                // now current.
                _editor.CurrentWorksheet = _editor.WorkSheetItems.First(model => model.Worksheet == worksheet);
                _messageBus.Send(new EnsureItemVisible((IObject)item, true));
            }
        }
    }
}
