/*
 * Builds small circuits in the Circuit helper and runs the engine one step at a time to check what
 * logic, compare, math, gate, filter and multiplexer elements give. Circuit adds elements and
 * links to one Layout. Feed and Watch attach in and out elements with their own com objects, and
 * Step writes values into the fed com objects, then waits until the engine has finished one more
 * sequence. The first Step starts the engine, and every test adds all its elements and links
 * before that Step. Later Steps reuse the same engine, so state carries over between steps. Each
 * test reads the out elements' in values and their IsNew flag.
 */
using System;
using System.Linq;
using Dravevio.LogicController;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Engine;
using Xunit;

namespace Dravevio.LogicController.Tests
{
    /// <summary>
    /// Logic, compare, math and routing elements computed by the engine: in elements fed through their com objects, results read at out elements
    /// </summary>
    public class ElementTests_Logic
    {
        private sealed class Circuit : IDisposable
        {
            private readonly Layout _layout = new Layout(new Context(new ComObjectSourceProvider(60), new WebComObjectSourceProvider(), new FakeDatapointProvider()));
            private readonly SingleStepEngineController _controller = new SingleStepEngineController();
            /// <summary>
            /// Created on the first Step, so no engine runs while a test is still wiring the
            /// circuit. It stays null until then, which Dispose allows for.
            /// </summary>
            private FollowUpChainsOnlyEngine _engine;

            public T Add<T>(T element) where T : IElement
            {
                _layout.AddElement(element, true);
                return element;
            }

            public void Link(IOutPoint from, IInPoint to)
            {
                _layout.AddLink(new Link(from, to, null));
            }

            public InElement Feed(Datatype dataType, params IInPoint[] ins)
            {
                var element = Add(new InElement("in", null, dataType));
                // Step needs a com object here to write into. The test of unfed ins shows what an
                // in element without one gives.
                element.LinkToNewComObject();
                ins.ToList().ForEach(point => Link(element.Out, point));
                return element;
            }

            /// <summary>
            /// An out element reading the point, whose datatype becomes the point's current datatype (as the loader sets it)
            /// </summary>
            public OutElement Watch(IOutPoint point, Datatype dataType = Datatype.OneBit)
            {
                var element = Add(new OutElement("out", null, dataType));
                element.LinkToNewComObject();
                Link(point, element.In);
                _layout.Context.DatapointTypeManager.UpdateCurrentType(point, _layout.Context.DatapointTypeManager.GetFor(dataType), null);
                return element;
            }

            public void Step(params (InElement element, object value)[] values)
            {
                // Each value is wrapped by Value.Create in the in element's datatype, so a value
                // that does not fit throws here, for example 300 for OneByteUnsigned.
                values.ToList().ForEach(v => v.element.ComObject.PopulateNewValue(Value.Create(v.value, v.element.DataType)));
                if (_engine == null)
                {
                    _engine = new FollowUpChainsOnlyEngine(_layout, _controller, new NoLogger());
                    _engine.Start();
                }
                // The counter is read before triggering, so the wait ends only once the engine has
                // completed the step triggered here, not an earlier one.
                var sequence = _engine.SequenceCounter;
                _controller.TriggerNext();
                // SpinUntil returns false after 5000 ms, which fails the test instead of hanging
                // when the engine never advances.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => _engine.SequenceCounter > sequence, 5000));
            }

            public void Dispose()
            {
                _controller.TriggerStop();
                _engine?.Stop();
            }
        }

        private static object Result(OutElement watch)
        {
            // The out element's in point holds the last value the engine delivered. TheValue is
            // its raw object, for example a bool or a short.
            return watch.In.Value.TheValue;
        }

        /// <summary>
        /// Columns are the inputs a, b and c, then the expected and, or, xor, one-hot and not. For
        /// example, all three true gives xor true (an odd count of trues) but one-hot false, and
        /// not negates only a.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, false, false, false, false, true)]
        [InlineData(true, false, false, false, true, true, true, false)]
        [InlineData(true, true, false, false, true, false, false, false)]
        [InlineData(true, true, true, true, true, true, false, false)]
        public void Logic_elements_combine_their_visible_ins(bool a, bool b, bool c, bool and, bool or, bool xor, bool oneHot, bool not)
        {
            using (var circuit = new Circuit())
            {
                var elements = new LogicElement[] { new AndElement("and"), new OrElement("or"), new XOrElement("xor"), new OneHotElement("onehot") };
                // The third in of each element is made visible so that c is combined as well.
                elements.ToList().ForEach(e => e.Ins[2].IsVisible = true);
                var notElement = circuit.Add(new NotElement("not"));
                var inA = circuit.Feed(Datatype.OneBit, elements.Select(e => e.Ins[0]).Concat(new[] { notElement.Ins[0] }).ToArray());
                var inB = circuit.Feed(Datatype.OneBit, elements.Select(e => e.Ins[1]).ToArray());
                var inC = circuit.Feed(Datatype.OneBit, elements.Select(e => e.Ins[2]).ToArray());
                // Add runs inside the Select when ToList enumerates it, so these elements join the
                // layout before the first Step.
                var watches = elements.Select(e => circuit.Watch(circuit.Add(e).Out)).Concat(new[] { circuit.Watch(notElement.Out) }).ToList();

                circuit.Step((inA, a), (inB, b), (inC, c));

                Assert.Equal(new object[] { and, or, xor, oneHot, not }, watches.Select(Result));
                Assert.True(watches.All(w => w.In.Value.IsNew));
            }
        }

        [Fact]
        public void External_ins_without_a_com_object_give_their_initial_value()
        {
            using (var circuit = new Circuit())
            {
                var and = circuit.Add(new AndElement("and"));
                // This in element has no com object, and the web input is not fed either. With
                // Ins[0] true, the AND can only be false if at least one of these ins still gives
                // false.
                circuit.Link(circuit.Add(new InElement("unlinked")).Out, and.Ins[1]);
                and.Ins[2].IsVisible = true;
                circuit.Link(circuit.Add(new WebInputElement("web")).Out, and.Ins[2]);
                var input = circuit.Feed(Datatype.OneBit, and.Ins[0]);
                var watch = circuit.Watch(and.Out);

                circuit.Step((input, true));

                Assert.Equal(false, Result(watch));
            }
        }

        /// <summary>
        /// For example, 300 against 2: only ne, gt and ge hold. 300 fits TwoByteSigned, so it is
        /// compared whole.
        /// </summary>
        [Theory]
        [InlineData(-3, 2, false, true, true, true, false, false)]
        [InlineData(2, 2, true, false, false, true, false, true)]
        [InlineData(300, 2, false, true, false, false, true, true)]
        public void Compare_elements_compare_the_first_in_with_the_second(int first, int second, bool eq, bool ne, bool lt, bool le, bool gt, bool ge)
        {
            using (var circuit = new Circuit())
            {
                var elements = new CompareElement[] { new EqualElement("eq"), new NotEqualElement("ne"), new LowerThanElement("lt"), new LowerEqualElement("le"), new GreaterThanElement("gt"), new GreaterEqualElement("ge") };
                var in1 = circuit.Feed(Datatype.TwoByteSigned, elements.Select(e => e.Ins[0]).ToArray());
                var in2 = circuit.Feed(Datatype.TwoByteSigned, elements.Select(e => e.Ins[1]).ToArray());
                var watches = elements.Select(e => circuit.Watch(circuit.Add(e).Out)).ToList();

                circuit.Step((in1, first), (in2, second));

                Assert.Equal(new object[] { eq, ne, lt, le, gt, ge }, watches.Select(Result));
            }
        }

        [Fact]
        public void Math_elements_compute_in_the_datatype_of_their_out()
        {
            using (var circuit = new Circuit())
            {
                var add = circuit.Add(new AddElement("add"));
                var sub = circuit.Add(new SubtractionElement("sub"));
                var mult = circuit.Add(new MultiplicationElement("mult"));
                var div = circuit.Add(new DivisionElement("div"));
                var mod = circuit.Add(new ModuloElement("mod"));
                var abs = circuit.Add(new AbsElement("abs"));
                var minMax = circuit.Add(new MinMaxFinderElement("minmax"));
                var converter = circuit.Add(new ConverterElement("conv"));
                var constant = circuit.Add(new ConstantElement<byte>("const", null, Datatype.OneByteUnsigned));
                constant.ConstantValue.Value = 4;
                add.Ins[2].IsVisible = true;
                converter.Ins[1].Value = Value.Create(0.5);
                converter.Ins[2].Value = Value.Create(10.0);
                var a = circuit.Feed(Datatype.TwoByteSigned, add.Ins[0], sub.Ins[0], mult.Ins[0], div.Ins[0], mod.Ins[0], abs.Ins[0], minMax.Ins[1], converter.Ins[0]);
                var b = circuit.Feed(Datatype.TwoByteSigned, add.Ins[1], sub.Ins[1], mult.Ins[1], div.Ins[1], mod.Ins[1], minMax.Ins[2]);
                // The constant 4 feeds add's third in, so add gives -7 + 2 + 4 = -1.
                circuit.Link(constant.Out, add.Ins[2]);
                var constantWatch = circuit.Watch(constant.Out, Datatype.OneByteUnsigned);
                var watches = new IElement[] { add, sub, mult, div, mod, abs, minMax, converter }.Select(e => circuit.Watch(e.Outs[0], Datatype.TwoByteSigned)).ToList();

                circuit.Step((a, -7), (b, 2));

                // With a = -7 and b = 2: sub gives -9, mult -14, div -4 (-3.5 is not truncated to
                // -3), mod -1 (the remainder takes the sign of -7), abs 7, and the min/max finder
                // gives the larger value, 2.
                Assert.Equal(new object[] { (short)-1, (short)-9, (short)-14, (short)-4, (short)-1, (short)7, (short)2, (short)7 }, watches.Select(Result));
                Assert.True(constantWatch.In.Value.IsNew);

                // Setting Function to true makes the finder give the smaller value: with a = 1 and
                // b still 2 from the first step, the result is 1.
                minMax.Function.Value = Value.Create(true);
                circuit.Step((a, 1));

                Assert.Equal((short)1, Result(watches[6]));
                // The constant is new only after the first step. It sends no new value in the
                // second.
                Assert.False(constantWatch.In.Value.IsNew);
            }
        }

        [Fact]
        public void A_result_beyond_the_datatype_is_limited_with_overflow_and_a_division_by_zero_keeps_the_quotient_with_error()
        {
            using (var circuit = new Circuit())
            {
                var add = circuit.Add(new AddElement("add"));
                var sub = circuit.Add(new SubtractionElement("sub"));
                var div = circuit.Add(new DivisionElement("div"));
                var mod = circuit.Add(new ModuloElement("mod"));
                // a and b cross over for sub, which computes Ins[0] - Ins[1], that is b - a = 100
                // - 200.
                var a = circuit.Feed(Datatype.OneByteUnsigned, add.Ins[0], sub.Ins[1], div.Ins[0], mod.Ins[0]);
                var b = circuit.Feed(Datatype.OneByteUnsigned, add.Ins[1], sub.Ins[0], div.Ins[1], mod.Ins[1]);
                var watches = new[] { add.Outs[0], sub.Outs[0], div.Outs[0] }.Select(point => circuit.Watch(point, Datatype.OneByteUnsigned))
                    .Concat(new[] { add.Outs[1], sub.Outs[1], div.Outs[2], mod.Outs[1] }.Select(point => circuit.Watch(point))).ToList();

                circuit.Step((a, 200), (b, 100));

                // 200 + 100 = 300 is limited to 255 and -100 is limited to 0, each with its
                // overflow out true. 200 / 100 = 2, with no error on div or mod.
                Assert.Equal(new object[] { (byte)255, (byte)0, (byte)2, true, true, false, false }, watches.Select(Result));

                // With b = 0, the division keeps its last quotient, 2, which is not new, and both
                // error outs turn true.
                circuit.Step((b, 0));

                Assert.Equal(new object[] { (byte)2, true, true }, new[] { watches[2], watches[5], watches[6] }.Select(Result));
                Assert.False(watches[2].In.Value.IsNew);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void A_closed_gate_and_a_filter_block_their_in_and_an_opening_gate_passes_it_on_when_control_triggers(bool controlTriggers)
        {
            using (var circuit = new Circuit())
            {
                var gate = circuit.Add(new GateElement("gate"));
                var filter = circuit.Add(new FilterElement("filter"));
                gate.ControlTriggersCalculation.Value = controlTriggers;
                // The filter blocks the value One, so a true at its in is held back while a false
                // passes.
                filter.BlockedValue.Value = FilterValue.One;
                var value = circuit.Feed(Datatype.OneBit, gate.Ins[0], filter.Ins[0]);
                var control = circuit.Feed(Datatype.OneBit, gate.Ins[1]);
                var gateWatch = circuit.Watch(gate.Outs[0]);
                var filterWatch = circuit.Watch(filter.Outs[0]);

                circuit.Step((value, false), (control, true));
                // This step closes the gate with control false and sends true. The gate keeps its
                // earlier false and the filter holds back the true, so neither out is new.
                circuit.Step((value, true), (control, false));

                Assert.Equal(new object[] { false, false }, new[] { gateWatch, filterWatch }.Select(Result));
                Assert.False(gateWatch.In.Value.IsNew || filterWatch.In.Value.IsNew);

                // Opening the gate again sends the stored true. It counts as new only when
                // ControlTriggersCalculation is set.
                circuit.Step((control, true));

                Assert.Equal(true, Result(gateWatch));
                Assert.Equal(controlTriggers, gateWatch.In.Value.IsNew);
            }
        }

        [Fact]
        public void The_path_selects_a_visible_input_and_a_path_beyond_them_sets_error()
        {
            using (var circuit = new Circuit())
            {
                var multiplexer = circuit.Add(new MultiplexerElement("mux"));
                var simple = circuit.Add(new SimpleMultiplexerElement("simple"));
                var path = circuit.Feed(Datatype.OneByteUnsigned, multiplexer.Ins[0], simple.Ins[0]);
                var input0 = circuit.Feed(Datatype.OneByteUnsigned, multiplexer.Ins[1], simple.Ins[1]);
                var input1 = circuit.Feed(Datatype.OneByteUnsigned, multiplexer.Ins[2], simple.Ins[2]);
                var watches = new[] { circuit.Watch(multiplexer.Outs[0], Datatype.OneByteUnsigned), circuit.Watch(multiplexer.Outs[1]), circuit.Watch(simple.Outs[0], Datatype.OneByteUnsigned) };

                // Path 0, then 1. The second step changes only the path, so both multiplexers must
                // switch to input1's 20.
                circuit.Step((path, 0), (input0, 10), (input1, 20));
                circuit.Step((path, 1));

                Assert.Equal(new object[] { (byte)20, false, (byte)20 }, watches.Select(Result));
                // The multiplexer sends its out and its error out anew, while the simple
                // multiplexer's 20 is not marked new after this path-only step.
                Assert.Equal(new[] { true, true, false }, watches.Select(w => w.In.Value.IsNew));

                // Path 2 lies beyond the two visible inputs. The multiplexer's error out turns
                // true, and its out keeps 20 without a new value.
                circuit.Step((path, 2));

                Assert.Equal(new object[] { (byte)20, true }, watches.Take(2).Select(Result));
                Assert.False(watches[0].In.Value.IsNew);
            }
        }
    }
}
