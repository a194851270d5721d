/*
 * Parses XML attribute text into typed values, the reverse of AsXmlString. Both XmlValue overloads
 * look the type up in an exact-type parser table. A type with no entry falls back to its
 * TypeDescriptor converter with the invariant culture, and the generic form casts the result to T.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Extensions
{
  public static class StringExtensions
  {
    /// <summary>
    /// Unlike the writing table, this one also covers Id, Color, Time and String, which parse
    /// through their own Parse methods; String comes back unchanged. XmlConvert rules apply: for
    /// Boolean it accepts only "true", "false", "1" and "0".
    /// </summary>
    private static readonly Dictionary<Type, Func<string, Object>> _mapping = new Dictionary<Type, Func<String, Object>>
    {
      { typeof(Boolean), value => XmlConvert.ToBoolean(value) },
      { typeof(Int16), value => XmlConvert.ToInt16(value) },
      { typeof(UInt16), value => XmlConvert.ToUInt16(value) },
      { typeof(Int32), value => XmlConvert.ToInt32(value) },
      { typeof(UInt32), value => XmlConvert.ToUInt32(value) },
      { typeof(Int64), value => XmlConvert.ToInt64(value) },
      { typeof(UInt64), value => XmlConvert.ToUInt64(value) },
      { typeof(Byte), value => XmlConvert.ToByte(value) },
      { typeof(SByte), value => XmlConvert.ToSByte(value) },
      { typeof(Single), value => XmlConvert.ToSingle(value) },
      { typeof(Double), value => XmlConvert.ToDouble(value) },
      { typeof(DateTime), value => XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc) },
      { typeof(Date), value => Date.From(XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc)) },
      { typeof(TimeSpan), value => XmlConvert.ToTimeSpan(value) },
      { typeof(Decimal), value => XmlConvert.ToDecimal(value) },
      { typeof(Guid), value => XmlConvert.ToGuid(value) },
      { typeof(Id), Id.Parse },
      { typeof(Color), value => Color.Parse(value) },
      { typeof(Time), value => Time.Parse(value) },
      { typeof(String), value => value },
    };
    public static T XmlValue<T>(this String @this)
    {
      Func<String, Object> converter;
      // The lookup uses typeof(T) exactly, so a type such as Nullable<Int32> has no entry and goes
      // to TypeDescriptor.
      if (_mapping.TryGetValue(typeof(T), out converter))
        return (T)converter(@this);
      return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(@this);
    }

    public static Object XmlValue(this String @this, Type type)
    {
      Func<String, Object> converter;
      if (_mapping.TryGetValue(type, out converter))
        return converter(@this);
      return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(@this);
    }

    public static TimeSpan AsTimeSpan(this String input, TimeSpan defaultValue = new TimeSpan())
    {
      TimeSpan result;
      // Uses TimeSpan.TryParse with the current culture, unlike XmlValue. For example, "01:30:00"
      // gives 90 minutes, while null or unparsable text returns defaultValue, which is zero when
      // omitted.
      return TimeSpan.TryParse(input, out result) ? result : defaultValue;
    }

    public static String GetMeIf(this String input, Boolean predicate)
    {
      // Returns String.Empty, not null, when predicate is false, so the result can be concatenated
      // directly.
      return predicate ? input : String.Empty;
    }
  }
}
