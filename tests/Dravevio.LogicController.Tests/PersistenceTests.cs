/*
 * Round-trips a layout holding many element kinds through the XML save and load and through the
 * binary download image. It also checks that layouts past the device's limits are refused or
 * reported invalid. MakeLayout builds the shared layout on a fake clock, and Xml, LoadXml and
 * LoadImage convert it. Run feeds the same in values to a layout step by step and returns what its
 * outs got as text, so an original and a loaded layout can be compared by string equality.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dravevio.LogicController;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.Persistence;
using Dravevio.LogicController.Persistence.Binary;
using Dravevio.LogicController.Persistence.Xml;
using Xunit;

namespace Dravevio.LogicController.Tests
{
    public class PersistenceTests
    {
        private static readonly DateTime Start = new DateTime(2024, 1, 1, 8, 0, 0);

        private static T Add<T>(Layout layout, T element) where T : IElement
        {
            // Elements with a com object side get one, so they take part in the com object count
            // and in Run.
            layout.AddElement(element, true);
            (element as IExternalElement)?.LinkToNewComObject();
            return element;
        }

        private static void Connect(Layout layout, IOutPoint from, IInPoint to)
        {
            layout.AddLink(new Link(from, to, null));
        }

        /// <summary>
        /// A layout with every element family of the runtime: one line per element, one per link
        /// </summary>
        private static Layout MakeLayout()
        {
            var layout = new Layout(new Context(new ComObjectSourceProvider(10), new WebComObjectSourceProvider(), new FakeDatapointProvider(), new FakeClock(Start)));
            var @switch = Add(layout, new InElement("switch"));
            var actual = Add(layout, new InElement("actual", null, Datatype.FourByteFloat));
            var setpoint = Add(layout, new WebInputElement("setpoint", null, Datatype.FourByteFloat));
            var outMarker = Add(layout, new OutMarkerElement("marker"));
            var inMarker = Add(layout, new InMarkerElement("marker"));
            var pid = Add(layout, new PidControllerElement("pid"));
            var light = Add(layout, new OutElement("light"));
            var valve = Add(layout, new OutElement("valve", null, Datatype.FourByteFloat));
            var web = Add(layout, new WebOutputElement("valve web", null, Datatype.FourByteFloat));
            Add(layout, new GuiInElement("gui in", null, Datatype.TwoByteFloat));
            Add(layout, new GuiOutElement("gui out", null, Datatype.OneBit));
            foreach (var element in new IElement[]
            {
                new AndElement("and"), new OrElement("or"), new XOrElement("xor"), new OneHotElement("one hot"), new NotElement("not"),
                new EqualElement("="), new NotEqualElement("!="), new LowerThanElement("<"), new LowerEqualElement("<="), new GreaterThanElement(">"), new GreaterEqualElement(">="),
                new AddElement("+"), new SubtractionElement("-"), new MultiplicationElement("*"), new DivisionElement("/"), new ModuloElement("%"), new AbsElement("abs"),
                new MinMaxFinderElement("min max"), new ConverterElement("converter"), new ConstantElement<double>("constant", null, Datatype.FourByteFloat),
                new GateElement("gate"), new FilterElement("filter") { BlockedValue = { Value = FilterValue.One } }, new MultiplexerElement("mux"), new SimpleMultiplexerElement("simple mux"),
                new DelayElement("delay"), new StaircaseLightElement("staircase"), new CounterElement("counter"), new RsFlipFlopElement("rs"),
                new SimpleCalendarElement("calendar"), new ComplexCalendarElement("complex calendar") { RecurrencyType = { Value = CalendarRecurrenceType.Monthly } },
            })
            {
                Add(layout, element);
            }

            // Markers are joined on both sides: the in marker names its out marker, and the out
            // marker lists the in marker; the switch reaches the light through them.
            inMarker.OutMarkerId = outMarker.Id;
            outMarker.InMarkersIds.Add(inMarker.Id);
            // Flags, hidden points and parameters are set away from their defaults, so the round
            // trip has something to keep.
            @switch.ComObject.ReadOnInitFlag = true;
            light.In.IsInverted = true;
            @switch.TelegramReceived.IsVisible = false;
            pid.Reset.IsVisible = false;
            pid.PropportionalCoefficient.Value = Value.Create(4.0);
            pid.Type.Value = PidControllerType.PI;
            pid.UpperLimit.Value = 100.0;
            // The PID out gets the four-byte float type of the valve and web output it feeds.
            layout.Context.DatapointTypeManager.UpdateCurrentType(pid.Out, layout.Context.DatapointTypeManager.GetFor(Datatype.FourByteFloat), null);

            Connect(layout, @switch.Out, outMarker.In);
            Connect(layout, inMarker.Out, light.In);
            Connect(layout, setpoint.Out, pid.Setpoint);
            Connect(layout, actual.Out, pid.ActualValue);
            Connect(layout, pid.Out, valve.In);
            Connect(layout, pid.Out, web.In);
            return layout;
        }

        private static string Xml(Layout layout)
        {
            return new StreamReader(new XmlSaver().Save(layout)).ReadToEnd();
        }

        /// <summary>
        /// As a layout file is imported into the editor: the com object flags come from the file
        /// </summary>
        private static Layout LoadXml(string xml)
        {
            // The scope is disposed when Load returns or throws, so it does not carry into other
            // loads.
            using (LoadScope.DoImport())
            {
                return new NikkiLoader(new ComObjectSourceProvider(10), new WebComObjectSourceProvider(), new FakeDatapointProvider(),
                    (stream, context) => new XmlRuntimeInfoProvider(stream)).Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), true);
            }
        }

        /// <summary>
        /// As the device loads the download image: the com object flags come from the image
        /// </summary>
        private static Layout LoadImage(byte[] image)
        {
            // The image is read through HashedValidationReadStream; the hash test expects an
            // InvalidDataException from this load once a byte is changed.
            using (LoadScope.ForceLoadDataFromFile())
            {
                return new NikkiLoader(new ComObjectSourceProvider(10), new WebComObjectSourceProvider(), new FakeDatapointProvider(),
                    (stream, context) => new BinaryRuntimeInfoProvider(context, stream, s => new LittleEndianBinaryReader(s, true)), new FakeClock(Start))
                    .Load(new HashedValidationReadStream(new MemoryStream(image)), true);
            }
        }

        /// <summary>
        /// Sends the same telegrams to the layout's in elements (the n-th by com object number gets n times the step's factor)
        /// and gives what its out elements got, step by step
        /// </summary>
        private static string Run(Layout layout)
        {
            var controller = new SingleStepEngineController();
            var result = "";
            using (var engine = new FollowUpChainsOnlyEngine(layout, controller, new NoLogger()))
            {
                engine.Start();
                // With factor 1 the ins get 1, 2, 3, …; with factor 0 they all get 0; with 2.5
                // they get 2.5, 5, 7.5, …, each cast to the in's data type.
                foreach (var factor in new[] { 1.0, 0.0, 2.5 })
                {
                    // Ins and outs are ordered by com object number, so an original and a loaded
                    // layout line up even if their repositories list elements in another order.
                    var ins = layout.Repository.GetAll<IExternalInElement>().OrderBy(e => e.ComObject.Number).ToList();
                    ins.ForEach(e => e.ComObject.PopulateNewValue(Value.Cast(factor * (ins.IndexOf(e) + 1), e.DataType)));
                    ((FakeClock)layout.Context.DateTimeProvider).Foreward(TimeSpan.FromMinutes(1));
                    // A step is done once the engine's sequence counter passes its value from
                    // before the trigger, within 5 s at most.
                    var next = engine.SequenceCounter + 1;
                    controller.TriggerNext();
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => engine.SequenceCounter >= next, 5000));
                    // Each step appends its out values joined by ';' and closed by '|'; an out
                    // with no value adds an empty entry.
                    result += string.Join(";", layout.Repository.GetAll<IExternalOutElement>().OrderBy(e => e.ComObject.Number).Select(e => e.Ins[0].Value?.TheValue)) + "|";
                }
                controller.TriggerStop();
            }
            return result;
        }

        [Fact]
        public void A_saved_layout_loads_back_with_the_same_elements_points_parameters_links_and_markers()
        {
            var xml = Xml(MakeLayout());

            var loaded = LoadXml(xml);

            // Saving the loaded layout must give the same XML text, character for character.
            Assert.Equal(xml, Xml(loaded));
        }

        [Theory]
        [InlineData(2u)]
        [InlineData(1u)]
        public void A_download_image_loads_on_the_device_into_a_layout_that_computes_the_same(uint version)
        {
            var layout = MakeLayout();
            var image = new DownloadImageCreator(layout.Context, stream => new LittleEndianBinaryWriter(stream, true), version).CreateImage();

            var loaded = LoadImage(image.DownloadImage);

            // Both image versions must keep the hash and compute the same outputs over Run's three
            // steps.
            Assert.Equal(image.Hash, loaded.Hash);
            Assert.Equal(Run(layout), Run(loaded));
        }

        [Fact]
        public void A_download_image_that_does_not_match_its_hash_is_refused()
        {
            var image = new DownloadImageCreator(MakeLayout().Context, stream => new LittleEndianBinaryWriter(stream, true)).CreateImage().DownloadImage;
            // Flipping every bit of the last byte makes the image no longer match its hash.
            image[image.Length - 1] ^= 0xFF;

            Assert.Throws<InvalidDataException>(() => LoadImage(image));
        }

        [Theory]
        [InlineData("switch", InvalidLayoutDataException.Reasons.WouldResultInTooManyComObjects)]
        [InlineData("setpoint", InvalidLayoutDataException.Reasons.WouldResultInTooManyWebInOuts)]
        public void A_layout_past_the_devices_limits_is_refused_with_its_reason(string name, InvalidLayoutDataException.Reasons reason)
        {
            var xml = XDocument.Parse(Xml(MakeLayout()));
            var elements = xml.Root.Element("Elements");
            var element = elements.Elements().Single(e => (string)e.Attribute("Name") == name);
            // Adds SupportedWebObjects copies of the named element. The test expects copies of the
            // switch to exceed the com objects and copies of the setpoint to exceed the web ins
            // and outs.
            Enumerable.Range(0, Statics.SupportedWebObjects).ToList().ForEach(_ => elements.Add(new XElement(element)));

            var exception = Assert.Throws<InvalidLayoutDataException>(() => LoadXml(xml.ToString()));

            Assert.Equal(reason, exception.Reason);
        }

        [Fact]
        public void A_layout_with_more_elements_than_the_device_supports_is_not_valid()
        {
            var layout = MakeLayout();
            Assert.True(new StatisticsCollector(layout.Context).IsValid);

            // SupportedElements extra GUI ins push the element count past the limit while the rest
            // of the layout stays valid.
            Enumerable.Range(0, Statics.SupportedElements).ToList().ForEach(i => Add(layout, new GuiInElement("g" + i)));

            Assert.False(new StatisticsCollector(layout.Context).IsValid);
        }
    }
}
