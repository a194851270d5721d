/*
 * A Newtonsoft.Json converter that writes a Color as the unsigned integer from AsUint. On reading,
 * Convert.ToUInt32 feeds the token to Color's constructor, so a null token becomes Color(0).
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using Dravevio.LogicController.ValueConverter;
  using Newtonsoft.Json;

  public class ColorJsonConverter : JsonConverter
  {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      serializer.Serialize(writer, ((Color)value).AsUint());
    }

    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(Color);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      return new Color(Convert.ToUInt32(reader.Value));
    }
  }
}
