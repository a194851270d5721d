/*
 * Finds an element type's parameter properties by reflection and reads or writes the Value and
 * DefaultValue inside each parameter object. Three caches avoid repeated reflection: parameter
 * properties per element type, the Value/DefaultValue property pair per parameter type, and the
 * default value's type per property. SetValue depends on GetValue having filled the parameter-type
 * cache.
 */
namespace Dravevio.LogicController
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using Dravevio.LogicController.Extensions;

  public class ParameterMapper
  {
    /// <summary>
    /// Sorted by property name, so Get returns parameters in name order rather than declaration
    /// order.
    /// </summary>
    private readonly Dictionary<Type, SortedDictionary<string, PropertyInfo>> _mappings = new Dictionary<Type, SortedDictionary<string, PropertyInfo>>();
    private readonly Dictionary<Type, Tuple<PropertyInfo, PropertyInfo>> _valueMappings = new Dictionary<Type, Tuple<PropertyInfo, PropertyInfo>>();
    private Dictionary<PropertyInfo, Type> _defaultValueTypes = new Dictionary<PropertyInfo, Type>();

    public IEnumerable<PropertyInfo> Get(IElement element)
    {
      return Get(element.GetType());
    }

    public IEnumerable<PropertyInfo> Get(Type type)
    {
      SortedDictionary<string, PropertyInfo> mapping;
      if (!_mappings.TryGetValue(type, out mapping))
      {
        mapping = new SortedDictionary<string, PropertyInfo>();
        type.GetProperties()
          .Where(t => t.PropertyType.IsGenericType && t.PropertyType.GetGenericTypeDefinition() == typeof(IParameter<>) || t.PropertyType == typeof(IParameter))
          .Foreach(info => mapping.Add(info.Name, info));
        _mappings.Add(type, mapping);
      }
      return mapping.Values;
    }

    public ParameterValues GetValue(PropertyInfo property, IElement element)
    {
      return GetValue(property.GetValue(element, new object[0]));
    }

    public Type GetDefaultValueType(PropertyInfo property, IElement element)
    {
      Type type;
      if (!_defaultValueTypes.TryGetValue(property, out type))
      {
        // Cached per property from the first element seen, so later elements share that element's
        // default value type.
        type = GetValue(property.GetValue(element, new object[0])).DefaultValue.GetType();
        _defaultValueTypes.Add(property, type);
      }
      return type;
    }

    public ParameterValues GetValue(object parameterInstance)
    {
      Tuple<PropertyInfo, PropertyInfo> info;
      if (!_valueMappings.TryGetValue(parameterInstance.GetType(), out info))
      {
        var parameterType = parameterInstance.GetType();
        // GetProperty returns null for a missing name, and GetValueFor then yields null instead of
        // throwing.
        info = new Tuple<PropertyInfo, PropertyInfo>(parameterType.GetProperty("Value"), parameterType.GetProperty("DefaultValue"));
        _valueMappings.Add(parameterType, info);
      }

      var result = new ParameterValues();
      result.Value = GetValueFor(info.Item1, parameterInstance);
      result.DefaultValue = GetValueFor(info.Item2, parameterInstance);
      return result;
    }

    public class ParameterValues
    {
      public object Value;
      public object DefaultValue;
      public bool AreDifferent
      {
        // object.Equals compares boxed values by type and value: a boxed 5 equals another boxed 5,
        // but int 5 and long 5 differ.
        get { return !object.Equals(Value, DefaultValue); }
      }
    }

    private object GetValueFor(PropertyInfo property, object parameterInstance)
    {
      if (parameterInstance != null && property != null)
      {
        return property.GetValue(parameterInstance, new object[0]);
      }
      return null;
    }

    public void SetValue(IElement element, string propertyName, object value)
    {
      SetValue(element, propertyName, _ => value);
    }

    private void SetValue(IElement element, string propertyName, Func<Type, object> getValue)
    {
      // First throws if the element has no parameter property with that name.
      var propertyInfo = Get(element).First(info => info.Name == propertyName);
      // Besides reading, this call fills _valueMappings for the parameter's type. The indexer
      // below needs that entry and would otherwise throw KeyNotFoundException.
      var parameterValues = GetValue(propertyInfo, element);

      object parameter = propertyInfo.GetValue(element, new object[0]);

      _valueMappings[parameter.GetType()].Item1.SetValue(parameter, getValue(parameterValues.DefaultValue.GetType()), new object[0]);
    }
  }
}
