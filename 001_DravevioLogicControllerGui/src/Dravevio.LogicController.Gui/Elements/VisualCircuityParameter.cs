/*
 * Exposes a runtime parameter as a typed visual parameter with change notification. Value reads
 * and writes the runtime value through casts to T. Each write is first checked against two
 * comparison functions, then handed to Set together with the valueChanged callback. Name,
 * description, element and the min and max values are fixed at construction.
 */
using System;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
  public class VisualCircuityParameter<T> : NotificationObject, IVisualParameter<T>
    where T : IComparable<T>
  {
    private readonly IParameter _runtimeParameter;
    private readonly string _name;
    private bool _isVisible;
    private readonly string _description;
    private readonly IVisualRuntimeElement _element;
    private readonly Action<T> _valueChanged;

    public VisualCircuityParameter(IParameter runtimeParameter, string name, bool isVisible = true,
      string description = null, T min = default(T), T max = default(T), IVisualRuntimeElement element = null,
      IValidateValue<T> lowerThanMin = null, IValidateValue<T> greaterThanMax = null, Action<T> valueChanged = null)
    {
      _runtimeParameter = runtimeParameter;
      _name = name;
      _isVisible = isVisible;
      _description = description;
      _element = element;
      // A missing callback becomes a no-op, so Set can always invoke it.
      _valueChanged = valueChanged ?? (a => {});
      // The default checks read MinValue and MaxValue each time they are called, so assigning
      // those properties afterwards still works. With the int defaults, both limits are 0, so only
      // 0 passes.
      LowerThanMinCheck = lowerThanMin != null ? lowerThanMin.ValueCheck : (Func<T, int>)(v => v.CompareTo(MinValue));
      GreaterThanMaxCheck = greaterThanMax != null ? greaterThanMax.ValueCheck : (Func<T, int>)(v => v.CompareTo(MaxValue));
      MinValue = min;
      MaxValue = max;
    }

    public Func<T, int> LowerThanMinCheck { get; set; }

    public Func<T, int>  GreaterThanMaxCheck { get; set; }

    public IVisualRuntimeElement Element
    {
      get { return _element; }
    }

    object IVisualParameter.Value
    {
      get { return Value; }
      // Unboxes to T, so a boxed value of any other type throws InvalidCastException.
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

    public IParameter Runtime
    {
      get { return _runtimeParameter; }
    }

    /// <inheritdoc />
    public T DefaultValue
    {
      get { return (T)_runtimeParameter.DefaultValue; }
    }

    public T Value
    {
      get { return (T)_runtimeParameter.Value; }
      set
      {
        // Strings skip the range checks. A negative lower result or a positive upper result throws
        // before anything is written.
        if (!(value is string))
        {
          if (LowerThanMinCheck(value) < 0 || GreaterThanMaxCheck(value) > 0)
          {
            throw new OverflowException("Value");
          }
        }

        Set(Value, value, newValue => _runtimeParameter.Value = newValue, _valueChanged);
      }
    }

    public T MinValue { get; private set; }

    public T MaxValue { get; private set; }

    public string Name
    {
      get { return _name; }
    }

    public string Description
    {
      get { return _description; }
    }

    public bool IsVisible
    {
      get { return _isVisible; }
      set { Set(IsVisible, value, a => _isVisible = a); }
    }

    public ICommandCreator CommandCreator { get; set; }
  }
}
