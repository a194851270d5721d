/*
 * Connects callbacks to one WPF element's events through event manager classes, with this guard as
 * the IWeakEventListener that the managers deliver to. A caller first sets callbacks with the
 * chained With methods and then calls Run. Run asks each manager whose callback is set and marked
 * initially active to add this guard as a listener on the element. Afterwards the Enable and
 * Disable pairs add or remove the listener for key down, focus, load, unload and data context
 * events. Every delivery goes to ReceiveWeakEvent, which chooses the stored callback by the type
 * of manager that sent it.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.WeakEventManager;

namespace Dravevio.LogicController.Gui.Controls
{
    public class ControlEventGuard : IWeakEventListener
    {
        /// <summary>
        /// The same element is passed to every AddListener and RemoveListener call, so all
        /// subscriptions made by one guard target this one control.
        /// </summary>
        readonly FrameworkElement _control;
        /// <summary>
        /// There is one slot per supported event. Each slot stays null until its With method runs,
        /// and a null slot means no callback for that event.
        /// </summary>
        ControlEventGuard.Info _loaded = null;
        ControlEventGuard.Info _unloaded = null;
        ControlEventGuard.Info _dragStarted = null;
        ControlEventGuard.Info _dragCompleted = null;
        ControlEventGuard.Info _contextChanged = null;
        ControlEventGuard.Info _dragDelta = null;
        ControlEventGuard.Info _lostFocus = null;
        ControlEventGuard.Info _keyDown = null;
        ControlEventGuard.Info _lostKeyboardFocus = null;

        /// <summary>
        /// Stores the callback as object so that one holder type can carry every delegate shape the
        /// With methods accept. The callback is cast back to its real type only when an event is
        /// dispatched.
        /// </summary>
        private class Info
        {
            readonly object _handler;

            public Info(object handler, bool initialActive)
            {
                _handler = handler;
                InitialActive = initialActive;
            }

            /// <summary>
            /// The type T must match the delegate type the matching With method stored, for example
            /// Action&lt;KeyEventArgs&gt; for key down. Any other type makes the cast throw
            /// InvalidCastException.
            /// </summary>
            public T GetHandler<T>()
            {
                return (T) _handler;
            }

            /// <summary>
            /// Used for the events whose callbacks take no arguments. Reading it on a slot that
            /// holds a typed delegate, such as the drag delta callback, would fail the cast.
            /// </summary>
            public Action Handler
            {
                get { return (Action) _handler; }
            }

            /// <summary>
            /// Only Run reads this flag. The Enable methods ignore it, so they can switch on a
            /// callback that started inactive.
            /// </summary>
            public bool InitialActive { get; private set; }
        }

        public ControlEventGuard(FrameworkElement control)
        {
            _control = control;
        }

        /// <summary>
        /// Each With method replaces any earlier callback for the same event and subscribes to
        /// nothing itself. Changing a callback after Run still takes effect, because
        /// ReceiveWeakEvent reads the field at delivery time.
        /// </summary>
        public ControlEventGuard WithLostKeyboardFocus(Action lostKeyboardFocusCallback, bool initialActive = true)
        {
            _lostKeyboardFocus = new Info(lostKeyboardFocusCallback, initialActive);
            return this;
        }

        public ControlEventGuard WithLostFocus(Action lostFocusCallback, bool initialActive = true)
        {
            _lostFocus = new Info(lostFocusCallback, initialActive);
            return this;
        }

        public ControlEventGuard WithKeyDown(Action<KeyEventArgs> keyDownCallback, bool initialActive = true)
        {
            _keyDown = new Info(keyDownCallback, initialActive);
            return this;
        }

        public ControlEventGuard WithLoaded(Action loadedCallback, bool initialActive = true)
        {
            _loaded = new Info(loadedCallback, initialActive);
            return this;
        }

        public ControlEventGuard WithDragStarted(Action dragStartedCallback, bool initialActive = true)
        {
            _dragStarted = new Info(dragStartedCallback, initialActive);
            return this;
        }

        public ControlEventGuard WithDragDelta(Action<object, DragDeltaEventArgs> dragDeltaCallback, bool initialActive = true)
        {
            _dragDelta = new Info(dragDeltaCallback, initialActive);
            return this;
        }

        public ControlEventGuard WithDragCompleted(Action dragCompletedCallback, bool initialActive = true)
        {
            _dragCompleted = new Info(dragCompletedCallback, initialActive);
            return this;
        }

        public ControlEventGuard WithUnloaded(Action unloadedCallback, bool initialActive = true)
        {
            _unloaded = new Info(unloadedCallback, initialActive);
            return this;
        }

        public ControlEventGuard WithContextChanged(Action<object,object> contextChanged, bool initialActive = true)
        {
            _contextChanged= new Info(contextChanged, initialActive);
            return this;
        }
        

        /// <summary>
        /// Reads the slots once, at the time of the call. A With call made after Run, for an event
        /// that had no callback before, therefore gets no listener until the matching Enable method
        /// runs. Returning this lets Run end a chain of With calls.
        /// </summary>
        public ControlEventGuard Run()
        {
            // Each block hands If.Has a condition, that the callback is configured and initially
            // active, together with the AddListener call for that event's manager.
            If.Has(_keyDown != null && _keyDown.InitialActive, () =>
            {
                ControlKeyDownEventManager.AddListener(_control, this);
            });

            If.Has(_lostFocus != null && _lostFocus.InitialActive, () =>
            {
                ControlLostFocusEventManager.AddListener(_control, this);
            });

            If.Has(_lostKeyboardFocus != null && _lostKeyboardFocus.InitialActive, () =>
            {
                ControlLostKeyboardFocusEventManager.AddListener(_control, this);
            });

            If.Has(_loaded != null && _loaded.InitialActive, () =>
            {
                ControlLoadedEventManager.AddListener(_control, this);
            });

            If.Has(_unloaded != null && _unloaded.InitialActive, () =>
            {
                ControlUnloadedEventManager.AddListener(_control, this);
            });

            If.Has(_contextChanged != null && _contextChanged.InitialActive, () =>
            {
                ControlDataContextChangedEventManager.AddListener(_control, this);
            });

            If.Has(_dragStarted != null && _dragStarted.InitialActive, () =>
            {
                ControlThumbDragStartedEventManager.AddListener(_control, this);
            });

            If.Has(_dragCompleted != null && _dragCompleted.InitialActive, () =>
            {                                                                                         
                ControlThumbDragCompletedEventManager.AddListener(_control, this);
            });

            If.Has(_dragDelta != null && _dragDelta.InitialActive, () =>
            {
                ControlThumbDragDeltaEventManager.AddListener(_control, this);
            });

            return this;
        }

        /// <summary>
        /// Each Enable and Disable pair acts only on an event whose callback was configured, and
        /// passes the same control and listener to the manager. Calling Disable before Enable is
        /// how an active event is paused; Enable resumes it.
        /// </summary>
        public void EnableKeyDown()
        {
            If.NotNull(_keyDown, () =>{ ControlKeyDownEventManager.AddListener(_control, this); });
        }

        public void DisableKeyDown()
        {
            If.NotNull(_keyDown, () => { ControlKeyDownEventManager.RemoveListener(_control, this); });
        }

        public void EnableLostKeyboardFocus()
        {
            If.NotNull(_lostKeyboardFocus, () => { ControlLostKeyboardFocusEventManager.AddListener(_control, this); });
        }

        public void DisableLostKeyboardFocus()
        {
            If.NotNull(_lostKeyboardFocus, () => { ControlLostKeyboardFocusEventManager.RemoveListener(_control, this); });
        }
        
        public void EnableLostFocus()
        {
            If.NotNull(_lostFocus, () => { ControlLostFocusEventManager.AddListener(_control, this); });
        }

        public void DisableLostFocus()
        {
            If.NotNull(_lostFocus, () => { ControlLostFocusEventManager.RemoveListener(_control, this); });
        }

        public void EnableLoaded()
        {
            If.NotNull(_loaded, () => { ControlLoadedEventManager.AddListener(_control, this); });
        }

        public void DisableLoaded()
        {
            If.NotNull(_loaded, () => { ControlLoadedEventManager.RemoveListener(_control, this); });
        }

        public void EnableUnloaded()
        {
            If.NotNull(_unloaded, () =>{ ControlUnloadedEventManager.AddListener(_control, this); });
        }

        public void DisableUnloaded()
        {
            If.NotNull(_unloaded, () =>{ ControlUnloadedEventManager.RemoveListener(_control, this); });
        }

        public void EnableContextChanged()
        {
            If.NotNull(_contextChanged, () =>
            {
                ControlDataContextChangedEventManager.AddListener(_control, this);
            });
        }

        public void DisableContextChanged()
        {
            If.NotNull(_contextChanged, () =>
            {
                ControlDataContextChangedEventManager.RemoveListener(_control, this);
            });
        }

      
        /// <summary>
        /// Matches the type of the delivering manager against each known manager and runs the
        /// stored callback for that event, with arguments cast to the type that manager sends. It
        /// returns true for each recognised manager and false for any other.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ControlKeyDownEventManager))
            {
                var args = (KeyEventArgs)e;
                If.NotNull(_keyDown, () => _keyDown.GetHandler<Action<KeyEventArgs>>().Invoke(args));
                return true;
            }

            if (managerType == typeof(ControlLostFocusEventManager))
            {
                If.NotNull(_lostFocus, _lostFocus.Handler); 
                return true;
            }

            if (managerType == typeof(ControlLostKeyboardFocusEventManager))
            {
                If.NotNull(_lostKeyboardFocus, _lostKeyboardFocus.Handler);
                return true;
            }

            if (managerType == typeof(ControlLoadedEventManager))
            {
                If.NotNull(_loaded, _loaded.Handler);
                return true;
            }

            if (managerType == typeof(ControlUnloadedEventManager))
            {
                If.NotNull(_unloaded, _unloaded.Handler);
                return true;
            }

            if (managerType == typeof(ControlThumbDragStartedEventManager))
            {
                If.NotNull(_dragStarted, _dragStarted.Handler);
                return true;
            }

            if (managerType == typeof(ControlThumbDragCompletedEventManager))
            {
                If.NotNull(_dragCompleted, _dragCompleted.Handler);
                return true;
            }

            if (managerType == typeof(ControlDataContextChangedEventManager))
            {
                // Before the data context callback runs, Old and New are each replaced by null
                // unless IsConnected reports true for them. The callback therefore never receives
                // a value that fails that check.
                var args = (ControlDataContextChangedEventManager.Args)e;
                If.NotNull(_contextChanged, () =>
                {
                    _contextChanged.GetHandler<Action<object, object>>()
                        .Invoke(args.Old.IsConnected() ? args.Old : null, args.New.IsConnected() ? args.New : null);
                });
                return true;
            }

            if (managerType == typeof(ControlThumbDragDeltaEventManager))
            {
                // Unlike the other callbacks, drag delta also receives the sender, so its callback
                // can tell which element raised the event.
                var args = (DragDeltaEventArgs)e;
                If.NotNull(_dragDelta, () => _dragDelta.GetHandler<Action<object, DragDeltaEventArgs>>().Invoke(sender, args));
                return true;
            }

            // A false result tells the calling manager that this listener did not handle the
            // event.
            return false;
        }
    }
}
