namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using Dravevio.LogicController.Extensions;

    /// <summary>
    /// Notify property changed object that forwards PropertyChangedEvents to accessing parties by redirecting the method.
    /// </summary>
    public class PropertyGridNotificationObject : NotificationObject, IDisposable
    {
        /// <summary>
        /// Created on the first redirect. It keeps every forwarder per source so that all of them
        /// can be unadvised together.
        /// </summary>
        private IDictionary<INotifyPropertyChanged, IList<Forwarder>> _redirects;

        /// <summary>
        /// This method unbind the usage of the provided method and stop any pending notifications that might cause the control to burn!
        /// Call <see cref="RedirectionEndsNow"/> to be sure that this method will be called when the control is about to be disposed.
        /// </summary>
        protected override void RedirectionEndsNow()
        {
            // Still null when nothing was ever redirected.
            if (_redirects != null)
            {
                this._redirects
                    .SelectMany(d => d.Value)
                    .Foreach(forwarder => forwarder.Unadvise());
            }
        }

        protected override void Redirect(object forward, Action<string> raiseMethod, string property)
        {
            var instance = forward as INotifyPropertyChanged;
            // Sources that do not implement INotifyPropertyChanged, or a null raise method, are
            // ignored without error.
            if (instance != null && raiseMethod != null)
            {
                if (_redirects == null)
                {
                    this._redirects = new Dictionary<INotifyPropertyChanged, IList<Forwarder>>();
                }

                // Each call adds another forwarder, even for a property already redirected, so the
                // raise method then runs once per forwarder.
                if (this._redirects.ContainsKey(instance))
                {
                    this._redirects[instance].Add(new Forwarder(instance, property, raiseMethod));
                }
                else
                {
                    this._redirects.Add(
                       instance,
                       new List<Forwarder>
                           {
                               new Forwarder(instance, property, raiseMethod)
                           });
                }
            }
        }

        /// <summary>
        /// Stops pending changed notifications from being propagated.
        /// </summary>
        public void Dispose()
        {
            RedirectionEndsNow();
        }

        /// <summary>
        /// Forwarder class whose sole purpose is to listen weakly to any change event.
        /// </summary>
        private class Forwarder : IWeakEventListener
        {
            /// <summary>
            /// Instance that was registered with the <see cref="PropertyGridEventManager"/> to propagate the events.
            /// </summary>
            private INotifyPropertyChanged _instance;

            /// <summary>
            /// Property name that is about to be handled.
            /// </summary>
            private readonly string _propertyName;

            /// <summary>
            /// Forward target: method to call whenever an event has passed the internal sanity checks.
            /// </summary>
            private Action<string> _forwardTo;

            /// <summary>
            /// Creates a new forwarder instance to forward and adapt INotifyPropertyChanged events to any entity.
            /// </summary>
            /// <param name="instance">Instance to listen to.</param>
            /// <param name="propertyName">Property name to trigger the call.</param>
            /// <param name="forwardTo">Action to call forward.</param>
            public Forwarder(INotifyPropertyChanged instance, string propertyName, Action<string> forwardTo)
            {
                _instance = instance;
                _propertyName = propertyName;

                PropertyGridEventManager.AddListener(instance, this);
                // Set after AddListener. An event arriving before this point is dropped by the
                // null check in ReceiveWeakEvent.
                this._forwardTo = forwardTo;
            }

            /// <summary>
            /// Unregisters this forwarder and allows it for garbage collection
            /// </summary>
            public void Unadvise()
            {
                PropertyGridEventManager.RemoveListener(this._instance, this);

                // After the listener is removed, clearing both references makes any later event a
                // no-op and releases the source and the target.
                _instance = null;
                _forwardTo = null;
            }

            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                var propertyChanged = e as PropertyChangedEventArgs;
                // An empty property name forwards every change. Otherwise only the named property
                // is forwarded, passing on the name carried by the event.
                if (this._instance != null && this._forwardTo != null && (this._propertyName == string.Empty || propertyChanged.PropertyName == this._propertyName))
                {
                    this._forwardTo(propertyChanged.PropertyName);
                    return true;
                }

                // Returns true even for ignored events, because WPF's weak event manager treats
                // false as an unhandled event and raises an error.
                return true;
            }
        }
    }
}
