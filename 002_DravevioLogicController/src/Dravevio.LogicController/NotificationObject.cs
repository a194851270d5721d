using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Dravevio.LogicController
{
    /// <summary>
    /// Base of the objects that tell about changes of their properties
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _redirections;

        /// <summary>
        /// Assigns <paramref name="newValue"/> if it differs from <paramref name="oldValue"/>, then calls <paramref name="afterChange"/> and tells about the change
        /// </summary>
        /// <returns>true if the value has changed</returns>
        protected bool Set<T>(T oldValue, T newValue, Action<T> assign, Action<T> afterChange = null, [CallerMemberName] string propertyName = null)
        {
            if (Equals(oldValue, newValue))
            {
                return false;
            }
            assign(newValue);
            if (afterChange != null)
            {
                afterChange(newValue);
            }
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// Tells the changes of <paramref name="forward"/>'s properties as changes of the same properties of this object
        /// </summary>
        protected void Redirect(object forward)
        {
            Redirect(forward, OnPropertyChanged, string.Empty);
        }

        /// <summary>
        /// Calls <paramref name="raiseMethod"/> with the name of each property of <paramref name="forward"/> that changes
        /// </summary>
        protected void Redirect(object forward, Action<string> raiseMethod)
        {
            Redirect(forward, raiseMethod, string.Empty);
        }

        /// <summary>
        /// Calls <paramref name="raiseMethod"/> when <paramref name="property"/> of <paramref name="forward"/> changes (any property if empty)
        /// </summary>
        protected virtual void Redirect(object forward, Action<string> raiseMethod, string property)
        {
            var source = forward as INotifyPropertyChanged;
            if (source == null || raiseMethod == null)
            {
                return;
            }
            PropertyChangedEventHandler handler = (sender, args) =>
            {
                if (string.IsNullOrEmpty(property) || args.PropertyName == property)
                {
                    raiseMethod(args.PropertyName);
                }
            };
            source.PropertyChanged += handler;
            if (_redirections == null)
            {
                _redirections = new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
            }
            _redirections.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(source, handler));
        }

        /// <summary>
        /// Ends all redirections
        /// </summary>
        protected virtual void RedirectionEndsNow()
        {
            if (_redirections == null)
            {
                return;
            }
            _redirections.ForEach(redirection => redirection.Key.PropertyChanged -= redirection.Value);
            _redirections.Clear();
        }

        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }
}
