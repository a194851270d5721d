/*
 * Writes attributes through AsXmlString only when needed. WriteAttribute skips values equal to the
 * default, and Object.Equals compares boxed values by value. WriteAttributeIf evaluates value only
 * when predicate returns true.
 */
using System;
using System.Xml;

namespace Dravevio.LogicController.Extensions
{
  public static class XmlWriterExtensions
  {
    public static void WriteAttribute(this XmlWriter @this, String name, Object value, Object defaultValue)
    {
      if (!Object.Equals(value, defaultValue))
        @this.WriteAttributeString(name, String.Empty, value.AsXmlString());
    }

    public static void WriteAttributeIf(this XmlWriter @this, String name, Func<Object> value, Func<Boolean> predicate)
    {
      if (predicate())
        @this.WriteAttributeString(name, String.Empty, value().AsXmlString());
    }
  }
}
