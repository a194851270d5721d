// Stands in for the device's KNX stack, the runtime's peer on the pipes (FIFO files in one folder): makes the FIFOs,
// sends the runtime EngineCommand bytes (Command) and KNX values (ValueReceived) that are typed or passed as arguments,
// and prints what the runtime writes on EngineState, ValueWrite, ValueReadRequest, PropReadResponse and PropIndication; sends
// property reads of the engine's object (PropReadRequest) and the power state (PowerStateChanged). Written from the pipe formats:
// a command or a state is one byte; a value is [byte data length + 4][ushort com object, little endian][byte data length][data];
// a value read request is [ushort com object]; a power state is [bool]; a property read, response or indication is
// [byte data length + 9][ushort object type][byte instance][byte property id][byte count][ushort start index][byte data length][data].
namespace KnxStack
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Dravevio.LogicController;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Download;
    using Dravevio.LogicController.Pipes;

    public static class Program
    {
        private static readonly string[] s_commands = { "Run", "Stop", "Load", "Unload", "RunWithRestore", "StopAndSave", "TimeIsValid", "TimeIsInvalid", "DateIsValid", "DateIsInvalid" };
        private static readonly string[] s_states = { "Running", "Stopped", "VersionMismatch", "LoadError", "NoData", "Saved", "Loaded", "Unloaded" };
        private static readonly string[] s_pipes = { "PowerStateChanged", "EngineState", "ValueWrite", "ValueReceived", "ValueReadRequest", "PropReadRequest", "PropReadResponse", "PropIndication", "Command" };
        private static readonly Dictionary<string, Stream> s_writers = new Dictionary<string, Stream>();

        [DllImport("libc", SetLastError = true)]
        private static extern int mkfifo(string path, uint mode);

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: KnxStack <pipe folder> [input line ...], then input lines from the console:");
                Console.WriteLine("  " + string.Join(" | ", s_commands) + "   the command to the runtime (or: command <byte>)");
                Console.WriteLine("  value <com object> <hex bytes>   a KNX value received for the com object, e.g. value 1 01");
                Console.WriteLine("  download <file>                  stores the download image of a small layout: KNX in (CO 1) -> KNX out (CO 2),");
                Console.WriteLine("                                   web input (0..255) -> web output");
                Console.WriteLine("  prop <property id, hex>          reads a property of the engine's object, e.g. prop 0x34 (the engine version)");
                Console.WriteLine("  power on | off                   the device's power state");
                Console.WriteLine("  wait <seconds> | quit");
                return 1;
            }

            var folder = args[0];
            Directory.CreateDirectory(folder);
            foreach (var pipe in s_pipes.Select(name => Path.Combine(folder, name)).Where(path => !File.Exists(path)))
            {
                if (mkfifo(pipe, Convert.ToUInt32("666", 8)) != 0)
                {
                    Console.WriteLine("cannot make the FIFO {0} (error {1})", pipe, Marshal.GetLastWin32Error());
                    return 1;
                }
            }

            Print(folder, "EngineState", 1, data => "EngineState: " + (data[0] < s_states.Length ? s_states[data[0]] : data[0].ToString()));
            Print(folder, "ValueWrite", -1, data => string.Format("ValueWrite: CO {0} = {1}", BitConverter.ToUInt16(data, 1), BitConverter.ToString(data, 4)));
            Print(folder, "ValueReadRequest", 2, data => string.Format("ValueReadRequest: CO {0}", BitConverter.ToUInt16(data, 0)));
            Print(folder, "PropReadResponse", -1, data => string.Format("PropReadResponse: {0} = {1}", (EngineProperty)data[4], BitConverter.ToString(data, 9)));
            Print(folder, "PropIndication", -1, data => string.Format("PropIndication: {0} = {1}", (EngineProperty)data[4], BitConverter.ToString(data, 9)));

            foreach (var line in args.Skip(1).Concat(Lines()))
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                var command = Array.FindIndex(s_commands, name => name.Equals(words[0], StringComparison.OrdinalIgnoreCase));
                var word = words[0].ToLowerInvariant();
                if (command >= 0)
                {
                    Send(folder, "Command", (byte)command);
                }
                else if (word == "command" && words.Length == 2)
                {
                    Send(folder, "Command", byte.Parse(words[1]));
                }
                else if (word == "value" && words.Length == 3)
                {
                    var data = Enumerable.Range(0, words[2].Length / 2).Select(i => Convert.ToByte(words[2].Substring(i * 2, 2), 16)).ToArray();
                    Send(folder, "ValueReceived", new[] { (byte)(data.Length + 4) }.Concat(BitConverter.GetBytes(ushort.Parse(words[1]))).Concat(new[] { (byte)data.Length }).Concat(data).ToArray());
                }
                else if (word == "prop" && words.Length == 2)
                {
                    Send(folder, "PropReadRequest", new PropertyIndicationPipeData(Statics.EngineObjectType, Statics.EngineObjectInstance, Convert.ToByte(words[1], 16), new byte[0]).Serialize());
                }
                else if (word == "power" && words.Length == 2)
                {
                    Send(folder, "PowerStateChanged", new PowerStateData(words[1] == "on").Serialize());
                }
                else if (word == "download" && words.Length == 2)
                {
                    File.WriteAllBytes(words[1], SmallLayoutImage());
                    Console.WriteLine("download image stored in {0}", words[1]);
                }
                else if (word == "wait" && words.Length == 2)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1])));
                }
                else if (word == "quit")
                {
                    break;
                }
                else
                {
                    Console.WriteLine("unknown input '{0}' (start without arguments for the usage)", line);
                }
            }

            return 0;
        }

        private static IEnumerable<string> Lines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                yield return line;
            }
        }

        /// <summary>
        /// Writes to the FIFO; the first write waits until the runtime opens it for reading
        /// </summary>
        private static void Send(string folder, string pipe, params byte[] data)
        {
            Stream writer;
            if (!s_writers.TryGetValue(pipe, out writer))
            {
                Console.WriteLine("(waiting for the runtime to open {0})", pipe);
                writer = s_writers[pipe] = new FileStream(Path.Combine(folder, pipe), FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            }

            writer.Write(data, 0, data.Length);
            writer.Flush();
        }

        /// <summary>
        /// Prints each message the runtime writes to the FIFO; a message has the given size or, for -1, its size in its first byte
        /// </summary>
        private static void Print(string folder, string pipe, int size, Func<byte[], string> format)
        {
            new Thread(() =>
            {
                while (true)
                {
                    using (var reader = new FileStream(Path.Combine(folder, pipe), FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
                    {
                        int first;
                        while ((first = reader.ReadByte()) >= 0)
                        {
                            var message = new[] { (byte)first }.Concat(new BinaryReader(reader).ReadBytes((size > 0 ? size : first) - 1)).ToArray();
                            Console.WriteLine(format(message));
                        }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The image that ETS would download from the editor for a small layout
        /// </summary>
        private static byte[] SmallLayoutImage()
        {
            var context = new Context(new ComObjectSourceProvider(), new WebComObjectSourceProvider(), new FakeDatapointProvider());
            var layout = new Layout(context);
            var knxIn = new InElement("in");
            var knxOut = new OutElement("out");
            var webIn = new WebInputElement("web in", null, Datatype.OneByteUnsigned);
            var webOut = new WebOutputElement("web out", null, Datatype.OneByteUnsigned);
            foreach (var element in new IExternalElement[] { knxIn, knxOut, webIn, webOut })
            {
                layout.AddElement(element, true);
                element.LinkToNewComObject();
            }

            layout.AddLink(new Link(knxIn.Out, knxOut.In, Id.New()));
            layout.AddLink(new Link(webIn.Out, webOut.In, Id.New()));
            return new DownloadImageCreator(context, stream => new LittleEndianBinaryWriter(stream, true)).CreateImage().DownloadImage;
        }
    }
}
