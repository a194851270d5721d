/*
 * Builds the toolbox's categories from the composite blocks and marker history and sorts them by
 * their Order value for display. Each change of the filter text goes out on the message bus as a
 * FilterMessage, which the categories listen for to raise their IsVisible again.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// The elements to drag onto a worksheet, by category, filtered by the text the user types
    /// </summary>
    public class Toolbox : ViewModelBase
    {
        private readonly IMessageBus _messageBus;
        private readonly ToolboxCategoryCollection _categories;
        private string _filterText;

        public Toolbox(IMessageBus messageBus, CompositeFunctionBlocks compositeFunctionBlocks, IMarkerHistory markerHistory)
        {
            _messageBus = messageBus;
            _categories = new ToolboxCategoryCollection(messageBus, compositeFunctionBlocks, markerHistory);
            // ToList takes a snapshot, so this sorted list does not follow later changes to the
            // category collection.
            Categories = _categories.OrderBy(category => category.Order).ToList();
        }

        public IList<ToolboxCategory> Categories { get; private set; }

        public string FilterText
        {
            get { return _filterText; }
            set { Set(_filterText, value, text => _filterText = text, text => _messageBus.Send(new FilterMessage(text))); }
        }
    }
}
