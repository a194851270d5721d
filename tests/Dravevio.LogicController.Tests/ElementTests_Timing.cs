/*
 * Drives the engine's time-dependent elements one cycle at a time against a fake clock and checks
 * what their out elements receive. Each test builds elements in the shared layout, feeds them from
 * in elements on fresh com objects, and reads them through out elements. Step then moves the
 * clock, writes the new in values, starts the engine on first use and waits for a cycle to end.
 * The class is itself the engine callback, so the reset event it sets is what lets Step return,
 * and any error the engine logs fails the step. Dispose stops the controller and the engine after
 * each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.Persistence;
using Dravevio.LogicController.Persistence.Xml;
using Dravevio.LogicController.ValueConverter;
using Xunit;

namespace Dravevio.LogicController.Tests
{
    /// <summary>
    /// Timers, counter, flip-flop, calendars and composite function blocks computed by the engine
    /// </summary>
    public class ElementTests_Timing : IDisposable, IEngineCallback
    {
        /// <summary>
        /// Monday 1 January 2024 at 12:00:00; the calendar tests count their windows from this
        /// moment, or from a date the clock is set to.
        /// </summary>
        private readonly FakeClock _clock = new FakeClock(new DateTime(2024, 1, 1, 12, 0, 0));
        private readonly SingleStepEngineController _controller = new SingleStepEngineController();
        /// <summary>
        /// Set by CalculatedElements when a cycle ends and waited on by Step; it resets itself, so
        /// one wait consumes one cycle's signal.
        /// </summary>
        private readonly AutoResetEvent _calculated = new AutoResetEvent(false);
        private readonly Layout _layout;
        private readonly ErrorLog _log = new ErrorLog();
        /// <summary>
        /// Created by the first Step, so every element and link a test adds before that step is in
        /// the layout the engine starts with.
        /// </summary>
        private FollowUpChainsOnlyEngine _engine;

        /// <summary>
        /// Built with LogLevel.Error and keeps what is written in a list instead of printing it, so
        /// Step can assert that a cycle logged nothing.
        /// </summary>
        private class ErrorLog : SimpleLogger
        {
            public readonly List<string> Errors = new List<string>();

            public ErrorLog() : base(LogLevel.Error)
            {
            }

            protected override void DoWrite(string message)
            {
                Errors.Add(message);
            }
        }

        public ElementTests_Timing()
        {
            _layout = NewLayout();
        }

        /// <summary>
        /// Which elements were computed does not matter here, only that a cycle ended.
        /// </summary>
        public void CalculatedElements(IEnumerable<Id> elements)
        {
            _calculated.Set();
        }

        /// <summary>
        /// Engine callback that needs no action in these tests.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Stops the controller first; the engine is still null when a test never called Step.
        /// </summary>
        public void Dispose()
        {
            _controller.TriggerStop();
            If.NotNull(_engine, () => _engine.Stop());
        }

        /// <summary>
        /// A layout whose context uses the test's fake clock; template contents are built with it
        /// too.
        /// </summary>
        private Layout NewLayout()
        {
            return new Layout(new Context(new ComObjectSourceProvider(8), new WebComObjectSourceProvider(), new FakeDatapointProvider(), _clock));
        }

        /// <summary>
        /// Adds to the test layout unless another one, such as a template's content, is given, and
        /// returns the element so it can be linked.
        /// </summary>
        private T Add<T>(T element, Layout layout = null) where T : IElement
        {
            (layout ?? _layout).AddElement(element, true);
            return element;
        }

        private void Link(IOutPoint from, IInPoint to, Layout layout = null)
        {
            (layout ?? _layout).AddLink(new Link(from, to, null));
        }

        /// <summary>
        /// Step writes test values into this new com object.
        /// </summary>
        private InElement In()
        {
            var element = Add(new InElement());
            element.LinkToNewComObject();
            return element;
        }

        /// <summary>
        /// Its in point is what ValueOf reads; one bit by default, and the counter value needs an
        /// unsigned type.
        /// </summary>
        private OutElement Out(IOutPoint source, Datatype datatype = Datatype.OneBit)
        {
            var element = Add(new OutElement("out", null, datatype));
            element.LinkToNewComObject();
            Link(source, element.In);
            return element;
        }

        /// <summary>
        /// Lets the engine compute one cycle, after the given time and with the given new values
        /// </summary>
        private void Step(int seconds = 0, params object[] inAndValue)
        {
            // The clock moves before the values are written and the cycle runs, so Step(30) lets a
            // 30 s timer run out in that same cycle.
            _clock.Foreward(TimeSpan.FromSeconds(seconds));
            // inAndValue holds pairs of an in element and its raw value, so its length must be
            // even; Step(0, trigger, true, reset, true) writes true to both ins before the one
            // cycle.
            for (var i = 0; i < inAndValue.Length; i += 2)
            {
                ((InElement)inAndValue[i]).ComObject.PopulateNewValue(Value.Create(inAndValue[i + 1]));
            }
            // The engine starts only now, after the test has built its elements and set their
            // first values.
            if (_engine == null)
            {
                _engine = new FollowUpChainsOnlyEngine(_layout, _controller, _log, null, 0, this);
                _engine.Start();
            }
            // Lets the controller release one cycle; the test fails if the callback does not come
            // within 5 s or if an error was logged.
            _controller.TriggerNext();
            Assert.True(_calculated.WaitOne(5000));
            Assert.Empty(_log.Errors);
        }

        /// <summary>
        /// Null while the out has received nothing yet, as right after a delay starts.
        /// </summary>
        private static object ValueOf(OutElement element)
        {
            return element.In.Value == null ? null : element.In.Value.TheValue;
        }

        [Fact]
        public void The_counter_counts_new_triggers_overflows_at_the_threshold_and_resets()
        {
            var trigger = In();
            var reset = In();
            var counter = Add(new CounterElement("c"));
            // With threshold 3, the third counted trigger overflows and the count falls back to 0.
            counter.Threshold.Value = Value.Create(3);
            Link(trigger.Out, counter.Trigger);
            Link(reset.Out, counter.Reset);
            var overflow = Out(counter.Overflow);
            var value = Out(counter.Value, Datatype.FourByteUnsigned);

            // Only true triggers count: true, false, true gives 2, still below the threshold.
            Step(0, trigger, true);
            Step(0, trigger, false);
            Step(0, trigger, true);
            Assert.Equal(2u, ValueOf(value));
            Assert.Equal(false, ValueOf(overflow));

            // A false reset changes nothing, and the count is not sent again as new.
            Step(0, reset, false);
            Assert.False(value.In.Value.IsNew);

            // Third true trigger: count 3 reaches the threshold, so the value is 0 and overflow
            // turns true as a new value.
            Step(0, trigger, true);
            Assert.Equal(0u, ValueOf(value));
            Assert.True((bool)ValueOf(overflow) && overflow.In.Value.IsNew);

            Step(0, trigger, true);
            // A reset in the same cycle as a trigger wins: count 0, overflow false, and the
            // persisted count is 0 as well.
            Step(0, trigger, true, reset, true);
            Assert.Equal(0u, ValueOf(value));
            Assert.Equal(false, ValueOf(overflow));
            Assert.Equal(0.0, counter.GetPersistableValue(CounterComputer.ValueKey));
        }

        [Fact]
        public void The_rs_flip_flop_keeps_its_state_and_reset_wins()
        {
            var set = In();
            var reset = In();
            var flipFlop = Add(new RsFlipFlopElement("ff"));
            Link(set.Out, flipFlop.Set);
            Link(reset.Out, flipFlop.Reset);
            var @out = Out(flipFlop.Out);
            var inverted = Out(flipFlop.Inverted);

            // Set true, then false: the flip-flop keeps true after set is gone.
            Step(0, set, true);
            Step(0, set, false);
            Assert.Equal(true, ValueOf(@out));
            Assert.Equal(false, ValueOf(inverted));

            // Set and reset both true: reset wins and out turns false.
            Step(0, set, true, reset, true);
            Assert.Equal(false, ValueOf(@out));

            // Set is still true from the previous step, so releasing reset lets the flip-flop set
            // again, and the persisted state follows.
            Step(0, reset, false);
            Assert.Equal(true, ValueOf(@out));
            Assert.Equal(true, flipFlop.GetPersistableValue(RsFlipFlopComputer.StateKey));
        }

        [Fact]
        public void The_delay_passes_a_value_on_after_its_time_and_a_new_value_starts_it_again()
        {
            var input = In();
            var delay = Add(new DelayElement("d"));
            Link(input.Out, delay.In);
            var @out = Out(delay.Out);

            // No delay time is set here, and the test expects 30000 ms to remain while nothing has
            // reached the out yet.
            Step(0, input, true);
            Assert.Null(ValueOf(@out));
            Assert.Equal(30000, delay.Remaining);

            // After 30 s the true passes on as a new value.
            Step(30);
            Assert.Equal(true, ValueOf(@out));
            Assert.True(@out.In.Value.IsNew);

            // The false starts the timer and the true 20 s later starts it again, so 20 s after
            // that 30 - 20 = 10 s are left.
            Step(0, input, false);
            Step(20, input, true);
            Step(20);
            Assert.Equal(10000, delay.Remaining);
            // The false never got through; the out still holds true, and the test expects it not
            // to be marked new.
            Step(10);
            Assert.Equal(true, ValueOf(@out));
            Assert.False(@out.In.Value.IsNew);
        }

        [Fact]
        public void The_staircase_light_goes_off_after_its_time_and_retriggers_only_if_allowed()
        {
            var trigger = In();
            var light = Add(new StaircaseLightElement("s"));
            // With a 60 s time, a trigger while the light is on restarts the timer, so after the
            // second trigger at 40 s the full 60000 ms are left.
            light.Time.Value = Value.Create(60);
            Link(trigger.Out, light.Trigger);
            var @out = Out(light.Out);

            Step(0, trigger, true);
            Step(40, trigger, true);
            Assert.Equal(60000, light.Remaining);
            // 59 s after the restart the light is still on; one more second turns it off and
            // clears the remaining time.
            Step(59);
            Assert.Equal(true, ValueOf(@out));
            Step(1);
            Assert.Equal(false, ValueOf(@out));
            Assert.Equal(0, light.Remaining);

            // With retrigger off, a trigger while on leaves the timer running: 40 s in, 60 - 40 =
            // 20 s remain.
            light.Retrigger.Value = Value.Create(false);
            Step(0, trigger, true);
            Step(40, trigger, true);
            Assert.Equal(20000, light.Remaining);
        }

        [Fact]
        public void The_simple_calendar_is_on_within_its_time_window_while_active()
        {
            var calendar = Add(new SimpleCalendarElement("cal", null));
            // The clock starts on Monday at 12:00:00, 30 s before this window opens at Monday
            // 12:00:30; the window closes on Friday at 13:00.
            calendar.Start.Value = Value.Create(new Time(ValueConverter.DayOfWeek.Monday, 12, 0, 30));
            calendar.End.Value = Value.Create(new Time(ValueConverter.DayOfWeek.Friday, 13, 0, 0));
            var @out = Out(calendar.Out);

            Step();
            Assert.Equal(false, ValueOf(@out));
            Step(30);
            Assert.Equal(true, ValueOf(@out));
            // Five days on is Saturday 12:00:30, past the window.
            Step((int)TimeSpan.FromDays(5).TotalSeconds);
            Assert.Equal(false, ValueOf(@out));

            // Inactive wins over whole time: two days later, on Monday again, the out stays false.
            calendar.Active.Value = Value.Create(false);
            calendar.WholeTime.Value = Value.Create(true);
            Step((int)TimeSpan.FromDays(2).TotalSeconds);
            Assert.Equal(false, ValueOf(@out));
        }

        /// <summary>
        /// Cases give recurrence, day, week, month, year, the date to check and the expected out;
        /// all recur from 2024-01-01, and only the daily ones end, on 2024-06-30. Daily 2 makes the
        /// 3rd on and the 4th off, and dates before the begin or after the end are off. Weekly:
        /// Wednesday the 17th is on, Tuesday the 16th is not a chosen day, and Wednesday the 10th
        /// lies in an off week. Monthly every 3 months on the 15th: April is on, March is off.
        /// Yearly every 2 years on 24 December: 2026 is on, 2025 is off.
        /// </summary>
        [Theory]
        [InlineData(CalendarRecurrenceType.Daily, 2, 0, 0, 0, "2024-01-03", true)]
        [InlineData(CalendarRecurrenceType.Daily, 2, 0, 0, 0, "2024-01-04", false)]
        [InlineData(CalendarRecurrenceType.Daily, 1, 0, 0, 0, "2023-12-31", false)]
        [InlineData(CalendarRecurrenceType.Daily, 1, 0, 0, 0, "2024-07-01", false)]
        [InlineData(CalendarRecurrenceType.Weekly, 1 | 4, 2, 0, 0, "2024-01-17", true)]
        [InlineData(CalendarRecurrenceType.Weekly, 1 | 4, 2, 0, 0, "2024-01-16", false)]
        [InlineData(CalendarRecurrenceType.Weekly, 1 | 4, 2, 0, 0, "2024-01-10", false)]
        [InlineData(CalendarRecurrenceType.Monthly, 15, 0, 3, 0, "2024-04-15", true)]
        [InlineData(CalendarRecurrenceType.Monthly, 15, 0, 3, 0, "2024-03-15", false)]
        [InlineData(CalendarRecurrenceType.Yearly, 24, 0, 12, 2, "2026-12-24", true)]
        [InlineData(CalendarRecurrenceType.Yearly, 24, 0, 12, 2, "2025-12-24", false)]
        public void The_complex_calendar_recurs_from_its_begin_until_its_end(CalendarRecurrenceType recurrence, int day, int week, int month, int year, string date, bool expected)
        {
            var calendar = Add(new ComplexCalendarElement("cal"));
            calendar.RecurrencyType.Value = recurrence;
            calendar.DurationType.Value = CalendarDurationType.WithEnd;
            calendar.WholeTime.Value = Value.Create(true);
            calendar.Day.Value = Value.Create(day);
            calendar.Week.Value = Value.Create(week);
            calendar.Month.Value = Value.Create(month);
            calendar.Year.Value = Value.Create(year);
            calendar.DurationStart.Value = Value.Create(new Date(2024, 1, 1));
            calendar.DurationEnd.Value = Value.Create(recurrence == CalendarRecurrenceType.Daily ? new Date(2024, 6, 30) : Date.MaxValue);
            var @out = Out(calendar.Out);

            // The clock is set to the date rather than moved, so Step() computes with that date.
            _clock.SetTo(DateTime.Parse(date));
            Step();

            Assert.Equal(expected, ValueOf(@out));
        }

        [Fact]
        public void Daily_on_weekdays_skips_the_weekend()
        {
            var calendar = Add(new ComplexCalendarElement("cal"));
            calendar.RecurrenceDailyType.Value = CalendarRecurenceDailyType.OnWeekdays;
            calendar.WholeTime.Value = Value.Create(true);
            var @out = Out(calendar.Out);

            // Friday 5 January 2024 at 23:00 is a weekday; one hour later it is Saturday 00:00 and
            // the out turns false.
            _clock.SetTo(new DateTime(2024, 1, 5, 23, 0, 0));
            Step();
            Assert.Equal(true, ValueOf(@out));
            Step(3600);
            Assert.Equal(false, ValueOf(@out));
        }

        /// <summary>
        /// Saves the layout as XML and gzips it into the bytes a template holds; the gzip stream
        /// must be closed before ToArray so its final block reaches the memory stream.
        /// </summary>
        private static CompositeFunctionBlockTemplate TemplateOf(Layout content)
        {
            var zipped = new MemoryStream();
            using (var zip = new GZipStream(zipped, CompressionMode.Compress))
            {
                new XmlSaver().Save(content).CopyTo(zip);
            }
            return new CompositeFunctionBlockTemplate(new MetaInformation { Title = "cfb" }, false, false, zipped.ToArray());
        }

        /// <summary>
        /// A template whose ins 0 and 1 set (delayed by 5 s) and reset a flip-flop that drives out 0
        /// </summary>
        private CompositeFunctionBlockTemplate DelayedFlipFlopTemplate()
        {
            var content = NewLayout();
            var reset = Add(new GuiInElement("reset", null, Datatype.OneBit), content);
            var set = Add(new GuiInElement("set", null, Datatype.OneBit), content);
            // Only reset gets an index; set stays on the first in.
            reset.Index.Value = 1;
            var @out = Add(new GuiOutElement("out", null, Datatype.OneBit), content);
            var delay = Add(new DelayElement("d"), content);
            delay.Delay.IsVisible = false;
            // The flat copy in the composite test uses the same 5 s.
            delay.Delay.Value = Value.Create(5);
            var flipFlop = Add(new RsFlipFlopElement("ff"), content);
            Link(reset.Out, flipFlop.Reset, content);
            Link(set.Out, delay.In, content);
            Link(delay.Out, flipFlop.Set, content);
            Link(flipFlop.Out, @out.In, content);
            return TemplateOf(content);
        }

        [Fact]
        public void A_composite_function_block_computes_like_its_content_drawn_flat()
        {
            var set = In();
            var reset = In();
            var composite = new CompositeElement("cfb");
            composite.SetTemplate(DelayedFlipFlopTemplate(), _layout.Context.DatapointProvider, null);
            Add(composite);
            Link(set.Out, composite.Ins[0]);
            Link(reset.Out, composite.Ins[1]);
            var viaComposite = Out(composite.Outs[0]);

            // The same circuit drawn flat in the same layout, fed the same values, is the
            // reference.
            var flatSet = In();
            var flatReset = In();
            var delay = Add(new DelayElement("d"));
            delay.Delay.Value = Value.Create(5);
            var flipFlop = Add(new RsFlipFlopElement("ff"));
            Link(flatSet.Out, delay.In);
            Link(delay.Out, flipFlop.Set);
            Link(flatReset.Out, flipFlop.Reset);
            var flat = Out(flipFlop.Out);

            // Both set ins go true, but the delayed set has not reached the flip-flop yet.
            Step(0, set, true, flatSet, true);
            Assert.Equal(false, ValueOf(viaComposite));
            // Five seconds later the delay passes set on and both flip-flops turn on.
            Step(5);
            Assert.Equal(true, ValueOf(viaComposite));
            Assert.True(viaComposite.In.Value.IsNew);
            Assert.Equal(ValueOf(flat), ValueOf(viaComposite));
            // Reset bypasses the delay, so it wins in the same cycle.
            Step(0, reset, true, flatReset, true);
            Assert.Equal(false, ValueOf(viaComposite));
            Assert.Equal(ValueOf(flat), ValueOf(viaComposite));
        }

        [Fact]
        public void Composite_instances_get_ids_of_their_own_that_survive_saving_and_are_flattened_for_the_image()
        {
            // One template shared by two instances, which must still own distinct inner element
            // ids.
            var template = DelayedFlipFlopTemplate();
            var first = Add(new CompositeElement("first"));
            first.SetTemplate(template, _layout.Context.DatapointProvider, null);
            var second = Add(new CompositeElement("second"));
            second.SetTemplate(template, _layout.Context.DatapointProvider, null);
            // Chains first's out to second's set in.
            Link(first.Outs[0], second.Ins[0]);

            var firstIds = first.Repository.GetAll().Select(o => o.Id).ToList();
            Assert.Empty(firstIds.Intersect(second.Repository.GetAll().Select(o => o.Id)));

            // Loading the saved XML back must give the first instance the same inner ids it had
            // before saving.
            var loaded = new NikkiLoader(new ComObjectSourceProvider(8), new WebComObjectSourceProvider(), new FakeDatapointProvider(), (stream, _) => new XmlRuntimeInfoProvider(stream), _clock)
                .Load(new XmlSaver().Save(_layout));
            var firstLoaded = loaded.Repository.Lookup<CompositeElement>(first.Id);
            Assert.Equal(firstIds.OrderBy(id => id), firstLoaded.Repository.GetAll().Select(o => o.Id).OrderBy(id => id));

            // The image holds no composites or GUI ins and outs: only the two delays and two
            // flip-flops remain, 4 in all. The path through first's out and second's set in
            // becomes a direct link from first's flip-flop to second's delay.
            var image = new DownloadLayoutComposer(_layout.Repository).Compose();
            var elements = image.GetElements();
            Assert.Equal(4, elements.Count);
            Assert.DoesNotContain(elements, e => e is CompositeElement || e is GuiInElement || e is GuiOutElement);
            var flipFlopOfFirst = first.Repository.GetAll<RsFlipFlopElement>().Single();
            var delayOfSecond = second.Repository.GetAll<DelayElement>().Single();
            Assert.Contains(image.GetLinks(), l => l.OutPoint == flipFlopOfFirst.Out && l.InPoint == delayOfSecond.In);
        }
    }
}
