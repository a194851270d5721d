/*
 * JSON shapes for one element's snapshot: its id, its visible input and output points by index,
 * and its named internal values. The Value fields go through JsonValueConverter so their CLR type
 * survives the round trip.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dravevio.LogicController.RealTimeVisualization
{
    public class RealTimeElementData
    {
        public string Id;
        public List<RealTimePointData> InPoints = new List<RealTimePointData>(0);
        public List<RealTimePointData> OutPoints = new List<RealTimePointData>(0);
        public Dictionary<string, RealTimeInternalData> Internals = new Dictionary<string, RealTimeInternalData>(0);
    }

    public class RealTimeInternalData
    {
        [JsonConverter(typeof(JsonValueConverter))]
        public object Value;
    }

    public class RealTimePointData
    {
        public int Index;

        [JsonConverter(typeof(JsonValueConverter))]
        public object Value;
    }
}
