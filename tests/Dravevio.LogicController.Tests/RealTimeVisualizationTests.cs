using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.RealTimeVisualization;
using Xunit;

namespace Dravevio.LogicController.Tests
{
    public class RealTimeVisualizationTests
    {
        [Fact]
        public void The_editors_client_is_let_in_with_the_layouts_hash_only_and_then_reads_the_values_the_device_sends()
        {
            var layout = new Layout(new Context(new ComObjectSourceProvider(0), new WebComObjectSourceProvider(), new FakeDatapointProvider()));
            var marker = new InMarkerElement("m");
            layout.AddElement(marker, true);
            marker.Out.Value = Value.Create(21.5);
            layout.Hash = new byte[] { 1, 2, 3 };
            var port = FreePort();
            var received = new BlockingCollection<RealTimeData>();

            using (new RealTimeDataSender(layout, port))
            {
                var refused = Assert.Throws<RealTimeConnectorException>(() => new RealTimeClientConnector(IPAddress.Loopback, new byte[] { 3, 2, 1 }, received.Add, null, port));
                Assert.Equal(ErrorCode.DifferentHash, refused.Code);

                using (new RealTimeClientConnector(IPAddress.Loopback, layout.Hash, received.Add, null, port))
                {
                    RealTimeData data;
                    Assert.True(received.TryTake(out data, 5000));
                    var element = data.Elements.Single();
                    Assert.Equal(marker.Id.ToString(), element.Id);
                    Assert.Equal(21.5, element.OutPoints.Single(point => point.Index == 0).Value);
                }
            }
        }

        private static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
