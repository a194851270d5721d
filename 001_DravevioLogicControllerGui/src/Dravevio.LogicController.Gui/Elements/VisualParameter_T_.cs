/*
 * Named, typed parameter whose value is stored elsewhere: Value reads through the getter delegate,
 * writes through the setter delegate, and then raises a change for Value. The constructor
 * registers the owning element with Redirect twice, the second time with a callback that also
 * raises a change for Value. The non-generic IVisualParameter members box the value on read and
 * cast it back to T on write.
 */
using System;
using System.Windows;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    public class VisualParameter<T> : NotificationObject, IVisualParameter<T>
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        public VisualParameter(
            Func<T> getter,
            Action<T> setter,
            string name,
            IVisualRuntimeElement element,
            bool isVisible = true,
            string description = null,
            T defaultValue = default(T),
            T minValue = default(T),
            T maxValue = default(T))
        {
            _getter = getter;
            _setter = setter;
            Name = name;
            Description = description;
            IsVisible = isVisible;
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
            Element = element;
            Redirect(Element);
            Redirect(Element, _ => OnPropertyChanged(() => Value));
        }

        public IVisualRuntimeElement Element { get; private set; }

        object IVisualParameter.Value
        {
            get
            {
                return Value;
            }
            set
            {
                // Throws InvalidCastException when the object is not a T; a null unboxed to a
                // non-nullable value type throws NullReferenceException.
                Value = (T)value;
            }
        }
        object IVisualParameter.DefaultValue
        {
            get { return DefaultValue; }
        }
        public Type Type
        {
            get { return typeof(T); }
        }

        #region AfterChangedCommand

        /// <summary>
        /// Factory that builds an undoable command from a command context; this class only stores
        /// it.
        /// </summary>
        public Func<ICommandContext, UndoableCommand> AfterChangedCommand
        {
            get; set;
        }

        #endregion

        public string Name { get; private set; }
        public string Description { get; private set; }

        public bool IsVisible { get; set; }

        public ICommandCreator CommandCreator { get; set; }


        public T DefaultValue { get; private set; }

        public T Value
        {
            get { return _getter.Invoke(); }
            set
            {
                // The setter runs first, and the change for Value is raised on every write, even
                // when the value is unchanged.
                _setter.Invoke(value);
                OnPropertyChanged("Value");
            }
        }

        public T MinValue { get; private set; }

        public T MaxValue { get; private set; }
    }
}
