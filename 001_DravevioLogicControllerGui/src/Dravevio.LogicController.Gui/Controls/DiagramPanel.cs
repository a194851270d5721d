/*
 * Shows a worksheet diagram as a ListBox whose items sit on an ElementDrawingCanvas, and routes
 * mouse and drag-and-drop input in one of two ways. A drop carrying a toolbox item runs that
 * item's create command at the canvas position. Any other drag goes to a Dragger, which picks a
 * handler by the kind of object under the pointer: an element move, link creation, link drag or
 * rubber band. Selection changes are copied into the WorksheetViewModel held in DataContext. The
 * MessageBus is used on focus and on Loaded, so it must be set before then, and Unregister
 * detaches the handler that Loaded registers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.ViewModel;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Messaging;
using System.Collections;
using System.Linq;

namespace Dravevio.LogicController.Gui.Controls
{
    public class DiagramPanel : ListBox
    {
        /// <summary>
        /// Defaults to null; focus and load handlers call into the bus without a null check.
        /// </summary>
        public static readonly DependencyProperty MessageBusProperty =
            DependencyProperty.Register("MessageBus", typeof (IMessageBus), typeof (DiagramPanel), new PropertyMetadata(null));

        /// <summary>
        /// Found lazily because the canvas only exists once the template's visual tree is built; if
        /// the search returns null, the next access searches again.
        /// </summary>
        private ElementDrawingCanvas _canvas;
        private readonly Dragger _dragger;
        private ControlEventGuard _events;

        public IMessageBus MessageBus
        {
            get { return (IMessageBus)GetValue(MessageBusProperty); }
            set { SetValue(MessageBusProperty, value); }
        }

        public ElementDrawingCanvas Canvas
        {
            get
            {
                if (_canvas == null)
                {
                    _canvas = this.FindVisualChild<ElementDrawingCanvas>();
                }

                return _canvas;
            }
        }

        static DiagramPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiagramPanel), new FrameworkPropertyMetadata(typeof(DiagramPanel)));
        }

        public DiagramPanel()
        {
            _dragger = new Dragger(this);

            // Each factory runs for the type of object that starts a drag. Selection and
            // repository lookups are passed as lambdas, so they read SelectedItems and DataContext
            // when the drag happens, not at construction.
            _dragger.RegisterHandler<IVisualElement>(item => new ElementMover(this, () => SelectedItems.OfType<VisualElement>(), id => Model.Repository.Lookup<IVisualLink>(id), Model.Creator));
            _dragger.RegisterHandler<IVisualConnectionPoint>(item => new LinkCreationDragger(this, (IVisualConnectionPoint)item, MessageBus, id => Model.Repository.Lookup<IVisualLink>(id)));
            _dragger.RegisterHandler<IVisualLink>(item => new LinkDragger(this, (IVisualLink)item, MessageBus));
            _dragger.RegisterHandler<ElementDrawingCanvas>(item => new RubberBand(this));
            _events = new ControlEventGuard(this)
                .WithLoaded(OnLoaded, true).Run();

            // Sends the current selection as a help message every time the panel gets keyboard
            // focus.
            GotKeyboardFocus += (s, a) => MessageBus.Send(new DisplayHelpMessage(SelectedItems.OfType<object>()));
        }

        /// <summary>
        /// Pairs with the registration in OnLoaded; the owner calls this to stop receiving
        /// EnsureItemVisible messages.
        /// </summary>
        public void Unregister()
        {
            MessageBus.Unregister<EnsureItemVisible>(OnEnsureItemVisible);
        }

        private void OnLoaded()
        {
            SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            MessageBus.Register<EnsureItemVisible>(OnEnsureItemVisible);
            Focus();
        }

        /// <summary>
        /// Matches the requested item by reference. First throws if the list has items but none is
        /// the target. With SelectItem set, every item is cleared before the target is selected.
        /// </summary>
        private void OnEnsureItemVisible(EnsureItemVisible visible)
        {
            var items = Items.OfType<IObject>().ToList();
            if (items.Count > 0)
            {
                var item = items.First(i => (object)i == (object)visible.Item);
                if (visible.SelectItem)
                {
                    items.Foreach(o => o.IsSelected = false);
                    item.IsSelected = true;
                }

                ScrollIntoView(item);
            }
        }

        private WorksheetViewModel Model
        {
            get { return (WorksheetViewModel)DataContext; }
        }

        /// <summary>
        /// Accepts either data format; composite data is cast to ToolboxItem, so it must derive
        /// from it.
        /// </summary>
        private bool TryGetToolboxItem(DragEventArgs args, out ToolboxItem item)
        {
            if (args.Data.GetDataPresent(typeof(ToolboxItem)))
            {
                item = (ToolboxItem)args.Data.GetData(typeof(ToolboxItem));
                return true;
            }

            if (args.Data.GetDataPresent(typeof(ToolboxCompositeItem)))
            {
                item = (ToolboxItem)args.Data.GetData(typeof(ToolboxCompositeItem));
                return true;
            }

            item = null;
            return false;
        }

        protected override void OnDragOver(DragEventArgs dragEventArgs)
        {
            ToolboxItem item;
            if (TryGetToolboxItem(dragEventArgs, out item))
            {
                // The position is taken relative to the canvas so the create command gets canvas
                // coordinates; Copy is offered only where the command says it can run.
                var position = dragEventArgs.GetPosition(Canvas);
                dragEventArgs.Effects = item.CreateElementCommand.CanExecute(position) ? DragDropEffects.Copy : DragDropEffects.None;
                return;
            }

            dragEventArgs.Effects = _dragger.DragOver() ? _dragger.SuccessEffect : _dragger.NoneEffect;
        }

        protected override void OnDragLeave(DragEventArgs dragEventArgs)
        {
            // Reacts only when the panel itself is the source, so leave events bubbling up from
            // child elements don't cancel the drag.
            if (Equals(dragEventArgs.OriginalSource, this))
            {
                dragEventArgs.Source = this;
                _dragger.DragLeave();
            }
        }

        protected override void OnDrop(DragEventArgs dragEventArgs)
        {
            ToolboxItem item;
            if (TryGetToolboxItem(dragEventArgs, out item))
            {
                var position = dragEventArgs.GetPosition(Canvas);
                item.CreateElementCommand.CanExecute(position);
                item.CreateElementCommand.Execute(position);
                // Keyboard focus goes back to the panel after a toolbox drop.
                Focus();
            }
            else
            {
                _dragger.Drop();
            }

            // Marked handled on both paths, so the base ListBox does no drop handling of its own.
            dragEventArgs.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs args)
        {
            _dragger.MouseMove(args.LeftButton);
            base.OnMouseMove(args);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs args)
        {
            // A plain click on an element or link within a multi-selection clears the selection
            // and toggles the clicked object; dynamic resolves IsSelected at runtime on whichever
            // of the two types was hit.
            if (SelectedItems.Count > 1)
            {
                var id = FromPoint(args.GetPosition(this));
                if ((id is IVisualElement || id is IVisualLink) && Keyboard.Modifiers == ModifierKeys.None)
                {
                    Model.UnselectAll();
                    dynamic selectable = id;
                    selectable.IsSelected = !selectable.IsSelected;
                    args.Handled = true;
                    return;
                }
            }

            // Thumb clicks and clicks that land on anything but the bare canvas get normal
            // handling; a click on empty canvas clears the selection.
            if (args.OriginalSource is Thumb || !Equals(InputHitTest(args.GetPosition(this)), Canvas))
            {
                base.OnMouseLeftButtonUp(args);
                return;
            }

            Model.UnselectAll();
            base.OnMouseLeftButtonUp(args);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Focus();
            // While several items are selected, a plain press on an item is swallowed so the
            // ListBox keeps the selection for a group drag; the button-up handler collapses it if
            // no drag follows.
            if (SelectedItems.Count > 1 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (FromPoint(e.GetPosition(this)) != null)
                {
                    e.Handled = true;
                }
                else
                {
                    base.OnPreviewMouseLeftButtonDown(e);
                }
            }
            else
            {
                base.OnPreviewMouseLeftButtonDown(e);
            }

            // The dragger is told of every press, whether or not the ListBox saw it.
            _dragger.PreviewLeftButtonDown();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs args)
        {
            // Model is null until DataContext is set; otherwise the model's selection is fully
            // replaced on each change.
            if (Model != null)
            {
                Model.SelectedItems.Clear();
                Model.SelectedItems.AddRange(SelectedItems.OfType<IObject>());
            }

            base.OnSelectionChanged(args);
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue != null)
            {
                // Clears the selected flags on the old source's elements and links so they don't
                // come back already selected.
                oldValue.OfType<IVisualElement>().Foreach(item => item.IsSelected = false);
                oldValue.OfType<IVisualLink>().Foreach(item => item.IsSelected = false);
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        public IId FromPoint(Point position)
        {
            // Returns the DataContext of the hit element when it is an IId, and null if nothing is
            // hit or the hit is not a FrameworkElement.
            var element = InputHitTest(position);
            var visualElement = element as FrameworkElement;
            return visualElement != null ? visualElement.DataContext as IId : null;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every item container is a DiagramItem built with the model's Creator, so DataContext
            // must already be a WorksheetViewModel.
            return new DiagramItem(Model.Creator);
        }
    }
}
