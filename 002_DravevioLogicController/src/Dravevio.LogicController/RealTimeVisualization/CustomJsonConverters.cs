/*
 * JSON converters for the real-time stream. TimeConverter writes a Time value as a four-number
 * array and cannot read it back. JsonValueConverter wraps any value in an object with the value
 * under "V" and a ParameterValueFactory type code under "T", so the reader can restore the
 * original CLR type rather than a generic JSON token. HashData is the message a client sends to
 * prove it matches the server's layout.
 */
using Dravevio.LogicController.ValueConverter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dravevio.LogicController.RealTimeVisualization
{
    public static class CustomJsonConverters
    {
        private static readonly JsonConverter[] _converters = new JsonConverter[]
        {
            new TimeConverter()
        };

        /// <summary>
        /// Returns the shared array itself, so callers receive the same instance each time.
        /// </summary>
        public static JsonConverter[] Get() { return _converters; }
    }

    public class TimeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var time = (Time)value;

            // Produces, for example, [2, 14, 30, 0] for a Day whose numeric value is 2 at
            // 14:30:00, with Day written as its byte value.
            var jToken = new JArray((byte)time.Day, time.Hour, time.Minute, time.Second);
            jToken.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }

        public override bool CanRead
        {
            get
            {
                // With CanRead false, Json.NET does not call ReadJson, so Time stays write-only.
                return false;
            }
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(Time);
        }
    }

    public class HashData
    {
        public byte[] Hash;
    }

    public class JsonValueConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var jToken = new JObject(
                new JProperty("V", JToken.FromObject(value)),
                new JProperty("T", value == null ? (byte)ParameterValueFactory.ParameterValueTypes.Undefined : (byte)ParameterValueFactory.Get(value))
                );

            jToken.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var jToken = JToken.ReadFrom(reader);
            if( jToken.Type == JTokenType.Null )
            {
                return null;
            }

            var jObject = (JObject)jToken;

            var tInfo = serializer.Deserialize<byte>(jObject.GetValue("T").CreateReader());

            var value = jObject.GetValue("V");

            // The Undefined code, which WriteJson emits for null, falls back to object, so V is
            // read as a plain JSON value.
            var type = tInfo != (byte)ParameterValueFactory.ParameterValueTypes.Undefined
                ? ParameterValueFactory.Get((ParameterValueFactory.ParameterValueTypes)tInfo)
                : typeof(object);

            return serializer.Deserialize(value.CreateReader(), type);
        }

        public override bool CanConvert(System.Type objectType)
        {
            // Accepts every type; it is applied per field through JsonConverter attributes on
            // RealTimeInternalData and RealTimePointData, not through Get().
            return true;
        }
    }
}
