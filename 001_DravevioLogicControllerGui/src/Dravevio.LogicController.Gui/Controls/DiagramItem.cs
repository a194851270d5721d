/*
 * Wraps a diagram entry as a list box item. While the item is selected, it puts a
 * ManualLinkingAdorner on the Link inside it, or a ResizeRotateAdorner on itself for a layout
 * element. Unselecting or unloading removes the adorner. Its Text property is where in-place
 * editing sends a new name: the name is checked and the rename is requested through the parent
 * DiagramPanel's message bus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Dravevio.LogicController.Gui.Adorners;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Holds an element or a link on the diagram: while selected, a link shows the thumbs that move its route and a
    /// layout element those that resize and rotate it
    /// </summary>
    public class DiagramItem : ListBoxItem
    {
        private readonly ICommandCreator _commandCreator;
        /// <summary>
        /// The single adorner currently shown; null when none is shown.
        /// </summary>
        private Adorner _adorner;

        public DiagramItem(ICommandCreator commandCreator)
        {
            _commandCreator = commandCreator;
            // Without this, an unloaded item would leave its adorner in the adorner layer.
            Unloaded += (sender, args) => RemoveAdorner();
        }

        /// <summary>
        /// The name of the item; setting it renames the item (undoable); an element's new name must be unique in the layout
        /// </summary>
        public string Text
        {
            get { return ((IObject)DataContext).Name; }
            set
            {
                // Requires the item to sit inside a DiagramPanel; otherwise FindVisualParent
                // returns null and reading MessageBus fails.
                var messageBus = this.FindVisualParent<DiagramPanel>().MessageBus;
                // Starts as valid, so links and unchanged names skip the uniqueness check;
                // receivers of the message can set IsValid to false.
                var validation = new ValidateElementNameMessage(value) { IsValid = true };
                if (DataContext is IVisualElement && value != Text)
                {
                    messageBus.Send(validation);
                }

                if (validation.IsValid)
                {
                    // The rename is requested by message; the DataContext is not renamed here.
                    messageBus.Send(new NameChangedMessage((IObject)DataContext, value));
                }
                else
                {
                    messageBus.Send(new FeedbackMessage(Properties.ErrorText.NameMustBeUnique));
                }
            }
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            // Adding the adorner is queued on the dispatcher; AddAdorner checks IsSelected again
            // because the item may have been unselected meanwhile.
            Dispatcher.BeginInvoke(new System.Action(AddAdorner));
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            RemoveAdorner();
        }

        private void AddAdorner()
        {
            // Prevents a second adorner on repeated selection; nothing is shown when there is no
            // command creator.
            if (!IsSelected || _adorner != null || _commandCreator == null)
            {
                return;
            }

            // A link is checked first, so an item holding a Link never gets a resize adorner.
            var link = this.FindVisualChild<Link>();
            var layoutElement = DataContext as IVisualLayoutElement;
            if (link != null)
            {
                _adorner = new ManualLinkingAdorner(link, _commandCreator);
            }
            else if (layoutElement != null)
            {
                _adorner = new ResizeRotateAdorner(this, layoutElement, _commandCreator);
            }

            // With no adorner layer above the item, the adorner is dropped so that a later
            // selection can try again.
            var layer = _adorner != null ? AdornerLayer.GetAdornerLayer(this) : null;
            if (layer != null)
            {
                layer.Add(_adorner);
            }
            else
            {
                _adorner = null;
            }
        }

        private void RemoveAdorner()
        {
            if (_adorner != null)
            {
                // The layer is looked up from the adorned element, which for a link adorner is the
                // Link and not this item.
                var layer = AdornerLayer.GetAdornerLayer(_adorner.AdornedElement);
                if (layer != null)
                {
                    layer.Remove(_adorner);
                }

                _adorner = null;
            }
        }
    }
}
