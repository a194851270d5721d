/*
 * Shares one array of Json.NET converters for colour, time, ISO date-time and date values. Every
 * read returns the same array instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dravevio.LogicController.HttpServer
{
    public static class CustomJsonConverters
    {
        public static JsonConverter[] Converters { get { return _customConverters; } }

        private static readonly JsonConverter[] _customConverters = new JsonConverter[]
        {
            new ColorJsonConverter(),
            new TimeJsonConverter(),
            new IsoDateTimeConverter(),
            new DateJsonConverter(),
        };
    }
}
