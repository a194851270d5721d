/*
 * Serializes ValueConverter.Time as its string form and reads it back with Time.Parse.
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using Dravevio.LogicController.ValueConverter;
  using Newtonsoft.Json;

  public class TimeJsonConverter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      serializer.Serialize(writer, ((Time)value).ToString());
    }

    public override bool CanConvert(Type objectType)
    {
      // Matches the exact type only.
      return objectType == typeof(Time);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      // Expects a string token, because reader.Value is cast straight to string.
      return Time.Parse((string)reader.Value);
    }
  }
}
