/*
 * Exposes one runtime parameter to the UI as a typed value T, while the runtime stores it as
 * TBase, and converts the value on every read and write. Reads cast the runtime Value or
 * DefaultValue to TBase and pass it through the get converter. Writes check the inclusive
 * MinValue..MaxValue range, then hand the value back to the runtime through Set. Nothing is cached
 * here, so Value always reflects the runtime parameter's current state.
 */
using System;
using System.ComponentModel;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Gui.Elements
{
    public class VisualCircuityParameterWithDifferentBaseType<T, TBase> : NotificationObject, IVisualParameter<T> where T : IComparable<T>
    {
        private readonly Func<TBase, T> _getConverter;
        private readonly Func<T, TBase> _setConverter;
        private readonly IParameter _runtimeParameter;
        private readonly string _name;
        private bool _isVisible;
        private readonly string _description;
        private readonly IVisualRuntimeElement _element;

        public VisualCircuityParameterWithDifferentBaseType(IParameter runtimeParameter, string name, bool isVisible = true, string description = null,
            T min = default(T), T max = default(T), IVisualRuntimeElement element = null,
            Func<TBase, T> getConverter = null, Func<T, TBase> setConverter = null)
        {
            _runtimeParameter = runtimeParameter;
            _name = name;
            _isVisible = isVisible;
            _description = description;
            _element = element;
            MinValue = min;
            MaxValue = max;
            // If no delegates are given, the default converters ask the source type's
            // TypeConverter to ConvertTo the target type. Supply explicit delegates where that
            // converter has no such conversion.
            _getConverter = getConverter ?? (v => (T)TypeDescriptor.GetConverter(typeof(TBase)).ConvertTo(v, typeof(T)));
            _setConverter = setConverter ?? (v => (TBase)TypeDescriptor.GetConverter(typeof(T)).ConvertTo(v, typeof(TBase)));
        }

        public IVisualRuntimeElement Element
        {
            get { return _element; }
        }

        object IVisualParameter.Value
        {
            get { return Value; }
            // Untyped access for callers that only know IVisualParameter; an object that is not a
            // T fails the cast.
            set { Value = (T)value; }
        }

        object IVisualParameter.DefaultValue
        {
            get { return DefaultValue; }
        }

        public Type Type
        {
            get { return typeof(T); }
        }

        public Func<ICommandContext, UndoableCommand> AfterChangedCommand { get; set; }
        public IParameter Runtime { get { return _runtimeParameter; } }
        public T DefaultValue { get { return _getConverter((TBase)_runtimeParameter.DefaultValue); } }
        public virtual T Value { get { return _getConverter((TBase)_runtimeParameter.Value); } set
        {
            // Both bounds are inclusive: with MinValue 0 and MaxValue 100, 100 is accepted, while
            // 101 makes CompareTo(MaxValue) positive and throws. A null value skips the check.
            if (value != null && (value.CompareTo(MinValue) < 0 || value.CompareTo(MaxValue) > 0))
            {
                throw new OverflowException("Value");
            }
            // Passes Set the current converted value, the new one, and a write-back that converts
            // the new value to TBase and stores it in the runtime parameter.
            Set(Value, value, newValue => _runtimeParameter.Value = _setConverter(newValue));
        } }
        public T MinValue { get; private set; }
        public T MaxValue { get; private set; }
        public string Name { get { return _name; } }
        public string Description { get { return _description; } }
        public bool IsVisible { get { return _isVisible; } set { Set(IsVisible, value, isVisible => _isVisible = isVisible); } }
        public ICommandCreator CommandCreator { get; set; }
    }
}
