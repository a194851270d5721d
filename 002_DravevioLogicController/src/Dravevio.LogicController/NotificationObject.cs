using System;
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

        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }
}
