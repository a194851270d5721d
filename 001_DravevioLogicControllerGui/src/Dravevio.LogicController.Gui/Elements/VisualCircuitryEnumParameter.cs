/*
 * Exposes a runtime parameter as an enum-typed visual parameter by casting its value and default
 * to T. Setting Value rejects anything that is not a named member of T, then hands the write to
 * the base Set along with the change callback. Visibility, name and description are held locally
 * and never reach the runtime parameter.
 */
using System;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    public class VisualCircuitryEnumParameter<T> : NotificationObject, IVisualParameter<T>
    {
        private readonly IParameter _runtimeParameter;
        private readonly string _name;
        private bool _isVisible;
        private readonly string _description;
        private readonly IVisualRuntimeElement _element;
        private readonly Action<T> _valueChanged;

        public VisualCircuitryEnumParameter(IParameter runtimeParameter, string name, bool isVisible = true, string description = null, IVisualRuntimeElement element = null, Action<T> valueChanged = null)
        {
            _runtimeParameter = runtimeParameter;
            _name = name;
            _isVisible = isVisible;
            _description = description;
            _element = element;
            // A null callback becomes an empty delegate, so the setter can always pass it on.
            _valueChanged = valueChanged ?? delegate { };
        }

        public IVisualRuntimeElement Element
        {
            get { return _element; }
        }

        object IVisualParameter.Value
        {
            get { return Value; }
            // The untyped setter goes through the typed one, so the same enum check applies.
            set { Value = (T)value; }
        }

        public T MinValue { get { throw new NotImplementedException(); } }
        public T MaxValue { get { throw new NotImplementedException(); } }

        object IVisualParameter.DefaultValue
        {
            get { return DefaultValue; }
        }

        public Type Type
        {
            get { return typeof(T); }
        }

        public Func<ICommandContext, UndoableCommand> AfterChangedCommand { get; set; }

        public IParameter Runtime
        {
            get { return _runtimeParameter; }
        }


        public T DefaultValue
        {
            get
            {
                // The runtime default must be a boxed T, or this cast throws.
                return (T)_runtimeParameter.DefaultValue;
            }
        }

        public T Value
        {
            get
            {
                return (T)_runtimeParameter.Value;
            }
            set
            {
                // Enum.IsDefined accepts only named members. With members A = 1 and B = 2, the
                // value 3 (A | B) is rejected, and so is any undeclared number. If T is not an
                // enum, IsDefined throws ArgumentException.
                if (!Enum.IsDefined(typeof(T), value))
                    throw new ArgumentOutOfRangeException("value", (value as Enum).InvalidEnumValueErrorText());
                // Set receives the current value, the new value, a writer that stores into the
                // runtime parameter, and the change callback.
                Set(Value, value, newValue => _runtimeParameter.Value = newValue, _valueChanged);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Description
        {
            get { return _description; }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // No callback is passed here, so only the local flag changes.
                Set(IsVisible, value, isVisible => _isVisible = isVisible);
            }
        }

        public ICommandCreator CommandCreator { get; set; }
    }
}
