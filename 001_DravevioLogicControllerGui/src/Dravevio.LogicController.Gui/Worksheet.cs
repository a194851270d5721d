/*
 * Keeps each element's Worksheet back-reference in step with the Elements collection: an added
 * element points here, and a removed one is cleared only if it still points here. Elements passed
 * to the constructor are not hooked by the change handler and get their reference when Bind runs.
 * Links are held but not tracked.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// A sheet of the layout with the elements and links drawn on it.
    /// </summary>
    public class Worksheet : NotificationObject, IId
    {
        private string _name;

        public Worksheet(string name, IEnumerable<IVisualElement> elements = null, IEnumerable<IVisualLink> links = null)
        {
            _name = name;
            Id = Id.New();
            Elements = new ObservableCollection<IVisualElement>(elements ?? Enumerable.Empty<IVisualElement>());
            Links = new ObservableCollection<IVisualLink>(links ?? Enumerable.Empty<IVisualLink>());
            // Subscribes after the initial fill, so the constructor's elements raise no change;
            // Bind sets their back-reference.
            Elements.CollectionChanged += ElementsChanged;
        }

        public Id Id { get; set; }

        public string Name
        {
            get { return _name; }
            set { Set(_name, value, name => _name = name); }
        }

        public ObservableCollection<IVisualElement> Elements { get; private set; }

        public ObservableCollection<IVisualLink> Links { get; private set; }

        /// <summary>
        /// The worksheet becomes part of <paramref name="layout"/>: its elements that belong to no worksheet yet are on this one.
        /// </summary>
        public void Bind(Layout layout)
        {
            // Skips elements that already point at a worksheet, so an element placed on another
            // sheet keeps that sheet.
            Elements.OfType<VisualElement>().Where(element => element.Worksheet == null).Foreach(element => element.Worksheet = this);
        }

        private void ElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are handled before new ones. A Replace therefore clears the outgoing
            // element first. A Move, which lists the same element in both, clears it and then sets
            // it back here.
            if (e.OldItems != null)
            {
                // The check leaves alone an element that was meanwhile added to another worksheet,
                // so it is not cut loose from that sheet.
                e.OldItems.OfType<VisualElement>().Where(element => element.Worksheet == this).Foreach(element => element.Worksheet = null);
            }
            if (e.NewItems != null)
            {
                // Assigned unconditionally: adding an element here moves its back-reference away
                // from any earlier worksheet.
                e.NewItems.OfType<VisualElement>().Foreach(element => element.Worksheet = this);
            }
        }
    }
}
