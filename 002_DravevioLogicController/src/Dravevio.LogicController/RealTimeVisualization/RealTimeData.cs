/*
 * One JSON message of the real-time stream, carrying the element snapshots sent together.
 */
using System.Collections.Generic;

namespace Dravevio.LogicController.RealTimeVisualization
{
    public class RealTimeData
    {
        public List<RealTimeElementData> Elements = new List<RealTimeElementData>(0);
    }
}
