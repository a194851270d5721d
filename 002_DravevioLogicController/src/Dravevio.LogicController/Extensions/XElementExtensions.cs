/*
 * Reads typed attribute values from XML elements through XmlValue and saves an element into a
 * readable stream. A missing attribute yields a default or skips the action. An attribute that is
 * present but unparsable throws from the parser.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Dravevio.LogicController.Extensions
{
  public static class XElementExtensions
  {
    public static T ValueWithDefault<T>(this XElement @this, String attributeName, T defaultValue = default(T))
    {
      var attribute = @this.Attribute(attributeName);
      return attribute == null ? defaultValue : attribute.Value.XmlValue<T>();
    }

    public static T Value<T>(this XElement @this, String attributeName)
    {
      var attribute = @this.Attribute(attributeName);
      return attribute == null ? default(T) : attribute.Value.XmlValue<T>();
    }

    public static void DoIfHasValue<T>(this XElement @this, String attributeName, Action<T> action)
    {
      var attribute = @this.Attribute(attributeName);
      if (attribute != null)
        action(attribute.Value.XmlValue<T>());
    }
    public static Stream AsStream(this XElement @this)
    {
      MemoryStream stream = new MemoryStream();
      @this.Save(stream);
      // Saving leaves the position at the end, so it is reset here. The caller owns the stream and
      // must dispose it.
      stream.Position = 0;
      return stream;
    }
  }
}
