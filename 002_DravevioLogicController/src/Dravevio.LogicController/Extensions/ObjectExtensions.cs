/*
 * Turns values into culture-independent XML attribute text and adds a null-fallback helper.
 * AsXmlString tries an exact-type table of XmlConvert formatters first, then the Id type's own
 * XmlString, then the type's TypeDescriptor converter with the invariant culture. StringExtensions
 * holds the matching parsing table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Extensions
{
  public static class ObjectExtensions
  {
    /// <summary>
    /// Keys are exact runtime types, so a derived or unlisted type such as Time misses here and
    /// takes a later branch. DateTime and Date are written in UTC mode, and Color is written as the
    /// unsigned integer from AsUint.
    /// </summary>
    private static readonly Dictionary<Type, Func<Object, String>> _mapping = new Dictionary<Type, Func<Object, String>>
    {
      { typeof(Boolean), value => XmlConvert.ToString((Boolean)value) },
      { typeof(Int16), value => XmlConvert.ToString((Int16)value) },
      { typeof(UInt16), value => XmlConvert.ToString((UInt16)value) },
      { typeof(Int32), value => XmlConvert.ToString((Int32)value) },
      { typeof(UInt32), value => XmlConvert.ToString((UInt32)value) },
      { typeof(Int64), value => XmlConvert.ToString((Int64)value) },
      { typeof(UInt64), value => XmlConvert.ToString((UInt64)value) },
      { typeof(Byte), value => XmlConvert.ToString((Byte)value) },
      { typeof(SByte), value => XmlConvert.ToString((SByte)value) },
      { typeof(Single), value => XmlConvert.ToString((Single)value) },
      { typeof(Double), value => XmlConvert.ToString((Double)value) },
      { typeof(DateTime), value => XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Utc) },
      { typeof(Date), value => XmlConvert.ToString(((Date)value).ToDateTime(), XmlDateTimeSerializationMode.Utc) },
      { typeof(TimeSpan), value => XmlConvert.ToString((TimeSpan)value) },
      { typeof(Color), value => XmlConvert.ToString(((Color)value).AsUint()) },
      { typeof(Decimal), value => XmlConvert.ToString((Decimal)value) },
      { typeof(Guid), value => XmlConvert.ToString((Guid)value) }
    };
    public static String AsXmlString(this Object @this)
    {
      Func<Object, String> converter;
      // A null receiver throws here, because GetType needs an instance.
      if (_mapping.TryGetValue(@this.GetType(), out converter))
        return converter(@this);
      if (@this is Id)
        return ((Id)@this).XmlString();
      return TypeDescriptor.GetConverter(@this.GetType()).ConvertToInvariantString(@this);
    }

    public static T OrDefault<T>(this T value, T defaultValue)
    {
      // The cast boxes value, so a non-nullable value type is never null and value is always
      // returned. Only a null reference or an empty Nullable yields defaultValue.
      return (Object)value != null ? value : defaultValue;
    }
  }
}
