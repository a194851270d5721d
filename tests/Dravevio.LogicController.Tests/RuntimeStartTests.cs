/*
 * Runs the runtime Program end to end, as on the device, and plays the KNX stack, an HTTP client,
 * a real-time view client and a watchdog supervisor against it. The Device helper builds a small
 * layout and writes its download image into a fresh temp folder. It creates a FIFO for each pipe,
 * sets the settings as process-wide environment variables and then constructs the Program. Tests
 * send commands as one byte on the Command pipe and read the runtime's one-byte state answer from
 * EngineState, so each command waits for its answer before the next step. Disposing a Device
 * disposes the Program, closes the pipe streams it opened and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Pipes;
using Dravevio.LogicController.RealTimeVisualization;
using Xunit;

namespace Dravevio.LogicController.Tests
{
    /// <summary>
    /// The runtime's start as on the device: its pipes are FIFOs in a temporary folder, the test is the KNX stack
    /// </summary>
    public class RuntimeStartTests
    {
        /// <summary>
        /// Drives the engine through Load and Run, then feeds a KNX value into the in element. Over
        /// the layout's links this yields an exact ValueWrite and an exact ValueReadRequest.
        /// </summary>
        [Fact]
        public void The_runtime_answers_the_commands_and_writes_the_computed_knx_values()
        {
            using (var device = new Device())
            {
                Assert.Equal(State.Loaded, device.Command(EngineCommand.Load));
                Assert.Equal(State.Running, device.Command(EngineCommand.Run));

                device.Send("ValueReceived", 5, 1, 0, 1, 1);
                Assert.Equal(new byte[] { 5, 2, 0, 1, 1 }, device.Receive("ValueWrite", 5));
                Assert.Equal(new byte[] { 3, 0 }, device.Receive("ValueReadRequest", 2));

                // a message that comes in two writes is read as one
                device.Send("ValueReceived", 5, 1, 0);
                // The pause puts the two halves into separate writes; the single five-byte
                // ValueWrite expected next shows the runtime joined them into one message.
                Task.Delay(300).Wait();
                device.Send("ValueReceived", 1, 0);
                Assert.Equal(new byte[] { 5, 2, 0, 1, 0 }, device.Receive("ValueWrite", 5));

                // Sent with Send rather than Command, so no EngineState byte is awaited; the test
                // instead polls the log for the runtime's complaint.
                device.Send("Command", 99);
                Assert.True(device.Eventually(() => device.Log.ToString().Contains("Unsupported Command '99'"), true));
                Assert.Equal(State.Stopped, device.Command(EngineCommand.Stop));
                Assert.Equal(State.Unloaded, device.Command(EngineCommand.Unload));
                // Command points LayoutFile at a file that was never written, and loading then
                // answers NoData.
                Assert.Equal(State.NoData, device.Command(EngineCommand.Load, layoutFile: "missing"));
            }
        }

        /// <summary>
        /// Checks the HTTP API against the engine's state, from element listing to value flow and a
        /// broken connection.
        /// </summary>
        [Fact]
        public void The_http_api_reaches_the_web_elements_only_while_the_engine_runs()
        {
            using (var device = new Device(httpServer: true))
            {
                device.Command(EngineCommand.Load);
                // Only Load has run at this point, and the API answers status 511 before the
                // engine runs.
                Assert.Equal(511, (int)device.Http(HttpMethod.Get, "Elements").StatusCode);
                device.Command(EngineCommand.Run);

                Assert.Contains(device.WebOut.Id.ToString(), device.Http(HttpMethod.Get, "Elements").Content.ReadAsStringAsync().Result);
                Assert.Equal(HttpStatusCode.OK, device.Http(HttpMethod.Put, "Elements/" + device.WebIn.Id + "/Value", "42").StatusCode);
                // The value set on WebIn reaches WebOut over their link only once the engine has
                // computed it, so the read is polled until it shows 42.
                Assert.Equal("42", device.Eventually(() => device.Http(HttpMethod.Get, "Elements/" + device.WebOut.Id + "/Value").Content.ReadAsStringAsync().Result, "42"));
                Assert.Equal(HttpStatusCode.NotFound, device.Http(HttpMethod.Get, "Elements/" + Id.New()).StatusCode);

                // A linger time of zero makes closing the socket reset the connection instead of
                // ending it gracefully.
                using (var client = new TcpClient("127.0.0.1", device.HttpPort) { LingerState = new LingerOption(true, 0) })
                {
                    // Content-Length announces two body bytes but only one is sent, so the server
                    // is left holding an unfinished request when the connection is reset.
                    client.GetStream().Write(Encoding.ASCII.GetBytes("PUT /API/v1/Elements/" + device.WebIn.Id + "/Value HTTP/1.1\r\nHost: 127.0.0.1:" + device.HttpPort + "\r\nContent-Length: 2\r\n\r\n4"));
                    Task.Delay(500).Wait();
                }
                // The server must still answer normal requests after the broken connection.
                Assert.Equal(HttpStatusCode.OK, device.Http(HttpMethod.Get, "Elements").StatusCode);
            }
        }

        /// <summary>
        /// StopAndSave followed by Unload, Load and RunWithRestore must bring back the value
        /// written before the stop.
        /// </summary>
        [Fact]
        public void Run_with_restore_brings_back_the_runtime_data_saved_on_stop()
        {
            using (var device = new Device(httpServer: true))
            {
                device.Command(EngineCommand.Load);
                device.Command(EngineCommand.Run);
                device.Http(HttpMethod.Put, "Elements/" + device.WebIn.Id + "/Value", "42");
                device.Eventually(() => device.Http(HttpMethod.Get, "Elements/" + device.WebOut.Id + "/Value").Content.ReadAsStringAsync().Result, "42");
                device.Command(EngineCommand.StopAndSave);
                device.Command(EngineCommand.Unload);
                device.Command(EngineCommand.Load);
                device.Command(EngineCommand.RunWithRestore);

                // Read once without polling, so the restored value must be present as soon as
                // RunWithRestore has answered.
                Assert.Equal("42", device.Http(HttpMethod.Get, "Elements/" + device.WebIn.Id + "/Value").Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Property reads are answered while the engine is only loaded, and powering off stops the
        /// engine and writes the persistence file.
        /// </summary>
        [Fact]
        public void The_runtime_answers_its_property_reads_and_saves_its_runtime_data_on_power_off()
        {
            using (var device = new Device(httpServer: true))
            {
                device.Command(EngineCommand.Load);
                device.Send("PropReadRequest", 9, 0x00, 0xd0, 1, (byte)EngineProperty.WiringHash, 1, 1, 0, 0);
                // Receive reads 25 bytes: the nine listed bytes plus the layout hash, so this hash
                // is 16 bytes long.
                Assert.Equal(new byte[] { 25, 0x00, 0xd0, 1, 0x35, 1, 1, 0, 16 }.Concat(device.Hash), device.Receive("PropReadResponse", 25));
                device.Command(EngineCommand.Run);
                device.Http(HttpMethod.Put, "Elements/" + device.WebIn.Id + "/Value", "42");
                device.Eventually(() => device.Http(HttpMethod.Get, "Elements/" + device.WebOut.Id + "/Value").Content.ReadAsStringAsync().Result, "42");

                // No command is sent here; the engine reports its new state on its own after the
                // power change.
                device.Send("PowerStateChanged", 0);
                Assert.Equal(State.Stopped, (State)device.Receive("EngineState", 1)[0]);
                Assert.True(File.Exists(System.Environment.GetEnvironmentVariable(EnvironmentVariables.PersistenceFile)));
            }
        }

        /// <summary>
        /// A real-time client connected with the layout's hash first gets all elements and then the
        /// values of each cycle. A client with any other hash is refused.
        /// </summary>
        [Fact]
        public void The_real_time_view_gets_values_for_the_loaded_layouts_hash_only()
        {
            using (var device = new Device())
            {
                device.Command(EngineCommand.Load);
                device.Command(EngineCommand.Run);
                var received = new BlockingCollection<RealTimeData>();

                using (new RealTimeClientConnector(IPAddress.Loopback, device.Hash, received.Add))
                {
                    Assert.True(received.TryTake(out var all, 5000));
                    Assert.Contains(all.Elements, element => element.Id == device.WebOut.Id.ToString());
                    device.Send("ValueReceived", 5, 1, 0, 1, 1);
                    Assert.True(received.TryTake(out var cycle, 5000));
                    Assert.Contains(cycle.Elements.SelectMany(element => element.OutPoints), point => Equals(point.Value, true));
                }

                // The connector constructor itself throws when the runtime rejects the hash.
                var wrongHash = Assert.Throws<RealTimeConnectorException>(() => new RealTimeClientConnector(IPAddress.Loopback, new byte[16], received.Add));
                Assert.Equal(ErrorCode.DifferentHash, wrongHash.Code);
            }
        }

        /// <summary>
        /// Builds a layout and a RealTimeDataSender without the Program. A calculation is reported
        /// after the client has connected but before it sends its hash. The first thing the client
        /// reads must still be the Ok answer, not value data.
        /// </summary>
        [Fact]
        public void A_value_computed_during_the_real_time_handshake_comes_after_the_answer()
        {
            var layout = new Layout(new Context(new ComObjectSourceProvider(), new WebComObjectSourceProvider(), new FakeDatapointProvider())) { Hash = new byte[16] };
            var element = new WebOutputElement("web out", null, Datatype.OneByteUnsigned);
            layout.AddElement(element, true);
            var port = Device.FreePort();
            using (var sender = new RealTimeDataSender(layout, (ushort)port))
            using (var client = new TcpClient("127.0.0.1", port))
            {
                // Gives the sender time to accept the connection before the calculation is
                // reported.
                System.Threading.Thread.Sleep(500);
                sender.CalculatedElements(new[] { element.Id });
                new BinaryWriter(client.GetStream()).Write(Newtonsoft.Json.JsonConvert.SerializeObject(new HashData { Hash = layout.Hash }));
                Assert.Equal(ErrorCode.Ok, (ErrorCode)new BinaryReader(client.GetStream()).ReadUInt16());
            }
        }

        /// <summary>
        /// The watchdog settings point at a local HttpListener with a one-second trigger interval.
        /// The first two request bodies it gets must show a register call before a trigger call.
        /// </summary>
        [Fact]
        public void The_watchdog_registers_and_triggers_the_supervisor()
        {
            var port = Device.FreePort();
            System.Environment.SetEnvironmentVariable("WATCHDOG_RECEIVER_PORT", port.ToString());
            System.Environment.SetEnvironmentVariable("WATCHDOG_TRIGGER_INTERVAL", "1");
            var supervisor = new HttpListener();
            supervisor.Prefixes.Add("http://127.0.0.1:" + port + "/");
            supervisor.Start();
            try
            {
                // The two requests are read one after the other and their bodies are joined, so
                // the regex checks their order.
                var calls = Task.Run(() => Device.Receive(supervisor) + Device.Receive(supervisor));
                using (new Device(watchdog: true))
                {
                    Assert.True(calls.Wait(10000));
                    Assert.Matches("watchdog.register.*watchdog.trigger", calls.Result);
                }
            }
            finally
            {
                supervisor.Close();
            }
        }

        /// <summary>
        /// Stands in for the device: owns the temp folder, the FIFOs, the Program, the opened pipe
        /// streams and an HTTP client for the runtime's API.
        /// </summary>
        private class Device : IDisposable
        {
            /// <summary>
            /// A random folder per Device keeps FIFOs, layout and persistence file apart from those
            /// of other instances.
            /// </summary>
            private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            private readonly Program _program;
            /// <summary>
            /// Lazy makes each pipe open once, even when GetOrAdd runs its factory more than once;
            /// the same stream is reused for every later Send or Receive on that pipe.
            /// </summary>
            private readonly ConcurrentDictionary<string, Lazy<FileStream>> _pipes = new ConcurrentDictionary<string, Lazy<FileStream>>();
            private readonly HttpClient _http = new HttpClient(new HttpClientHandler { UseProxy = false });
            private readonly int _httpPort = FreePort();

            public Device(bool httpServer = false, bool watchdog = false)
            {
                Directory.CreateDirectory(_folder);
                var pipes = new Pipes.Pipes(_folder);
                // mkfifo returns 0 on success; 0x1b6 is octal 0666, read and write for everyone,
                // reduced by the process umask.
                Assert.All(pipes.All, pipe => Assert.Equal(0, mkfifo(pipe, 0x1b6)));

                var context = new Context(new ComObjectSourceProvider(), new WebComObjectSourceProvider(), new FakeDatapointProvider());
                var layout = new Layout(context);
                var knxIn = new InElement("in");
                var knxOut = new OutElement("out");
                WebIn = new WebInputElement("web in", null, Datatype.OneByteUnsigned);
                WebOut = new WebOutputElement("web out", null, Datatype.OneByteUnsigned);
                var read = new InElement("read");
                var readOut = new OutElement("read out");
                // Each element is added to the layout and given a new com object before the links
                // below connect them.
                foreach (var element in new IExternalElement[] { knxIn, knxOut, WebIn, WebOut, read, readOut })
                {
                    layout.AddElement(element, true);
                    element.LinkToNewComObject();
                }

                layout.AddLink(new Link(knxIn.Out, knxOut.In, Id.New()));
                layout.AddLink(new Link(WebIn.Out, WebOut.In, Id.New()));
                layout.AddLink(new Link(knxIn.Out, read.Ins[0], Id.New()));
                layout.AddLink(new Link(read.Out, readOut.In, Id.New()));
                // The image is written little-endian; its hash is kept for the property read and
                // real-time tests.
                var image = new DownloadImageCreator(context, stream => new LittleEndianBinaryWriter(stream, true)).CreateImage();
                File.WriteAllBytes(Path.Combine(_folder, "layout"), image.DownloadImage);
                Hash = image.Hash;

                Setting(EnvironmentVariables.LayoutFile, Path.Combine(_folder, "layout"));
                Setting(EnvironmentVariables.PersistenceFile, Path.Combine(_folder, "persistence"));
                Setting(EnvironmentVariables.HttpServerEnabled, httpServer.ToString());
                Setting(EnvironmentVariables.HttpServerPort, _httpPort.ToString());
                Setting(EnvironmentVariables.WatchdogEnabled, watchdog.ToString());
                // All settings above are in the environment before the Program is constructed;
                // Command sets LayoutFile again before every command.
                _program = new Program(pipes, Log);

                // as the KNX stack, read all the runtime writes (opened for reading and writing, a FIFO waits for no peer)
                new[] { "EngineState", "ValueWrite", "ValueReadRequest", "PropReadResponse", "PropIndication" }.ToList().ForEach(pipe => Pipe(pipe, FileAccess.ReadWrite));
            }

            public RecordingLogger Log { get; } = new RecordingLogger();

            public WebInputElement WebIn { get; }

            public WebOutputElement WebOut { get; }

            public byte[] Hash { get; }

            /// <summary>
            /// LayoutFile is reset on each call, so a call naming another file affects only that
            /// command and the ones sent without a new name.
            /// </summary>
            public State Command(EngineCommand command, string layoutFile = "layout")
            {
                Setting(EnvironmentVariables.LayoutFile, Path.Combine(_folder, layoutFile));
                Send("Command", (byte)command);
                return (State)Receive("EngineState", 1)[0];
            }

            /// <summary>
            /// Opening a FIFO for writing blocks until a reader has it open, so the open runs
            /// inside Within. The one-byte buffer makes the write reach the FIFO at once.
            /// </summary>
            public void Send(string pipe, params byte[] data)
            {
                var writer = Within(() => Pipe(pipe, FileAccess.Write));
                writer.Write(data, 0, data.Length);
                writer.Flush();
            }

            /// <summary>
            /// ReadBytes waits until count bytes have arrived or the stream ends, and Within bounds
            /// that wait to ten seconds.
            /// </summary>
            public byte[] Receive(string pipe, int count)
            {
                return Within(() => new BinaryReader(Pipe(pipe, FileAccess.Read)).ReadBytes(count));
            }

            public int HttpPort => _httpPort;

            public HttpResponseMessage Http(HttpMethod method, string path, string content = "")
            {
                var request = new HttpRequestMessage(method, "http://127.0.0.1:" + _httpPort + "/API/v1/" + path) { Content = new StringContent(content) };
                return _http.SendAsync(request).Result;
            }

            /// <summary>
            /// Polls up to 50 more times, 100 ms apart, about five seconds in all. It returns the
            /// last value even when it never matched, so callers assert on the result.
            /// </summary>
            public T Eventually<T>(Func<T> get, T expected)
            {
                var value = get();
                for (var i = 0; i < 50 && !Equals(value, expected); i++)
                {
                    Task.Delay(100).Wait();
                    value = get();
                }

                return value;
            }

            /// <summary>
            /// Binding port 0 lets the system choose a free port, which is read back and released
            /// for the caller to use.
            /// </summary>
            public static int FreePort()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            /// <summary>
            /// Handles a single request: it returns the body and closes the response so the sender
            /// gets an answer.
            /// </summary>
            public static string Receive(HttpListener supervisor)
            {
                var context = supervisor.GetContext();
                var call = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
                return call;
            }

            /// <summary>
            /// The Program goes first. Only streams already opened are closed, since opening a FIFO
            /// just to close it could block. The folder with its FIFOs and files is deleted last.
            /// </summary>
            public void Dispose()
            {
                _program.Dispose();
                _pipes.Values.Where(pipe => pipe.IsValueCreated).ToList().ForEach(pipe => pipe.Value.Dispose());
                _http.Dispose();
                Directory.Delete(_folder, true);
            }

            private FileStream Pipe(string name, FileAccess access)
            {
                // A buffer size of 1 turns off FileStream buffering, so reads take only what is
                // asked and writes are not held back.
                return _pipes.GetOrAdd(name, _ => new Lazy<FileStream>(() => new FileStream(Path.Combine(_folder, name), FileMode.Open, access, FileShare.ReadWrite, 1))).Value;
            }

            /// <summary>
            /// Runs the blocking call on the thread pool and fails the test if it takes more than
            /// ten seconds.
            /// </summary>
            private static T Within<T>(Func<T> action)
            {
                var task = Task.Run(action);
                Assert.True(task.Wait(10000), "the runtime did not answer in time");
                return task.Result;
            }

            private static void Setting(string name, string value)
            {
                System.Environment.SetEnvironmentVariable(name, value);
            }

            /// <summary>
            /// Imported from libc, so these tests need a system that provides mkfifo.
            /// </summary>
            [DllImport("libc", SetLastError = true)]
            private static extern int mkfifo(string path, uint mode);
        }

        /// <summary>
        /// Keeps every message passed to DoWrite so tests can search the runtime's log text;
        /// LogLevel.Warning is passed to the base.
        /// </summary>
        private class RecordingLogger : SimpleLogger
        {
            private readonly StringBuilder _text = new StringBuilder();

            public RecordingLogger()
                : base(LogLevel.Warning)
            {
            }

            public override string ToString()
            {
                lock (_text)
                {
                    return _text.ToString();
                }
            }

            /// <summary>
            /// The lock keeps appends from overlapping with each other and with ToString reading
            /// the text.
            /// </summary>
            protected override void DoWrite(string message)
            {
                lock (_text)
                {
                    _text.Append(message);
                }
            }
        }
    }
}
