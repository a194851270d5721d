/*
 * A Newtonsoft.Json converter that writes a Date as its ToString text. On reading, the token goes
 * through Convert.ToDateTime with the invariant culture and then Date.From, so a null token
 * becomes Date.From(DateTime.MinValue).
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using System.Globalization;
  using Dravevio.LogicController.ValueConverter;
  using Newtonsoft.Json;

  public class DateJsonConverter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      serializer.Serialize(writer, ((Date)value).ToString());
    }

    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(Date);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      return Date.From(Convert.ToDateTime(reader.Value, CultureInfo.InvariantCulture));
    }
  }
}
