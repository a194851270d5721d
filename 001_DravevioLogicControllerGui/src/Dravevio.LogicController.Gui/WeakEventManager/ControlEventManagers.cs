/*
 * Weak event managers for single WPF control events. Each one hooks its source's event to
 * DeliverEvent in StartListening and unhooks it in StopListening. WeakEventManager calls these as
 * the first listener of a source arrives and the last one leaves. Each casts the source, so a
 * source of the wrong type throws InvalidCastException. DataContextChanged is the exception: its
 * handler receives DependencyPropertyChangedEventArgs, a struct that is not EventArgs, so it is
 * rewrapped in Args before delivery.
 */
namespace Dravevio.LogicController.Gui.WeakEventManager
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Forwards FrameworkElement.Loaded; the source must be a FrameworkElement.
    /// </summary>
    public class ControlLoadedEventManager : WeakEventManagerBase<ControlLoadedEventManager>
    {
        protected override void StartListening(object source)
        {
            ((FrameworkElement)source).Loaded += DeliverEvent;
        }

        /// <summary>
        /// Must remove the same DeliverEvent delegate that StartListening added, or the source
        /// would keep delivering.
        /// </summary>
        protected override void StopListening(object source)
        {
            ((FrameworkElement)source).Loaded -= DeliverEvent;
        }
    }

    /// <summary>
    /// Forwards FrameworkElement.Unloaded, the counterpart of the Loaded manager.
    /// </summary>
    public class ControlUnloadedEventManager : WeakEventManagerBase<ControlUnloadedEventManager>
    {
        protected override void StartListening(object source)
        {
            ((FrameworkElement)source).Unloaded += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((FrameworkElement)source).Unloaded -= DeliverEvent;
        }
    }

    /// <summary>
    /// Forwards UIElement.LostFocus. This routed event bubbles, so a listener also hears it when a
    /// child of the source loses logical focus.
    /// </summary>
    public class ControlLostFocusEventManager : WeakEventManagerBase<ControlLostFocusEventManager>
    {
        protected override void StartListening(object source)
        {
            ((UIElement)source).LostFocus += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((UIElement)source).LostFocus -= DeliverEvent;
        }
    }

    /// <summary>
    /// Forwards UIElement.LostKeyboardFocus, which also bubbles up from children of the source.
    /// </summary>
    public class ControlLostKeyboardFocusEventManager : WeakEventManagerBase<ControlLostKeyboardFocusEventManager>
    {
        protected override void StartListening(object source)
        {
            ((UIElement)source).LostKeyboardFocus += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((UIElement)source).LostKeyboardFocus -= DeliverEvent;
        }
    }

    /// <summary>
    /// Forwards UIElement.KeyDown, including key presses that bubble up from children unless they
    /// are already marked handled.
    /// </summary>
    public class ControlKeyDownEventManager : WeakEventManagerBase<ControlKeyDownEventManager>
    {
        protected override void StartListening(object source)
        {
            ((UIElement)source).KeyDown += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((UIElement)source).KeyDown -= DeliverEvent;
        }
    }

    /// <summary>
    /// Forwards Thumb.DragStarted; the source must be a Thumb, not just a UIElement.
    /// </summary>
    public class ControlThumbDragStartedEventManager : WeakEventManagerBase<ControlThumbDragStartedEventManager>
    {
        protected override void StartListening(object source)
        {
            ((Thumb)source).DragStarted += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((Thumb)source).DragStarted -= DeliverEvent;
        }
    }

    /// <summary>
    /// Forwards Thumb.DragDelta, raised repeatedly while the thumb is dragged.
    /// </summary>
    public class ControlThumbDragDeltaEventManager : WeakEventManagerBase<ControlThumbDragDeltaEventManager>
    {
        protected override void StartListening(object source)
        {
            ((Thumb)source).DragDelta += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((Thumb)source).DragDelta -= DeliverEvent;
        }
    }

    /// <summary>
    /// Forwards Thumb.DragCompleted, which ends the started-delta sequence.
    /// </summary>
    public class ControlThumbDragCompletedEventManager : WeakEventManagerBase<ControlThumbDragCompletedEventManager>
    {
        protected override void StartListening(object source)
        {
            ((Thumb)source).DragCompleted += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((Thumb)source).DragCompleted -= DeliverEvent;
        }
    }

    /// <summary>
    /// Delivers the data context changes of a control as <see cref="Args"/>.
    /// </summary>
    public class ControlDataContextChangedEventManager : WeakEventManagerBase<ControlDataContextChangedEventManager>
    {
        public class Args : EventArgs
        {
            /// <summary>
            /// New and Old carry the values of DependencyPropertyChangedEventArgs.NewValue and
            /// OldValue; either may be null.
            /// </summary>
            public Args(object @new, object old)
            {
                New = @new;
                Old = old;
            }

            public object New { get; private set; }

            public object Old { get; private set; }
        }

        /// <summary>
        /// Hooks a private adapter instead of DeliverEvent, because the delegate types do not
        /// match.
        /// </summary>
        protected override void StartListening(object source)
        {
            ((FrameworkElement)source).DataContextChanged += OnDataContextChanged;
        }

        protected override void StopListening(object source)
        {
            ((FrameworkElement)source).DataContextChanged -= OnDataContextChanged;
        }

        /// <summary>
        /// Rewraps the struct arguments in Args so they can pass through DeliverEvent, which takes
        /// EventArgs.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DeliverEvent(sender, new Args(e.NewValue, e.OldValue));
        }
    }
}
