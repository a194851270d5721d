/*
 * Checks the core types through their public calls: parsing, casting, ranges and the new/old flag
 * of Value, how Id round-trips through bytes and text, lookups and snapshot rollback in
 * ObjectRepository, the linking that Layout does, and that FakeRealTimeClock's tick count keeps
 * moving forward. Each test builds its own objects, so the tests share no state.
 */
using System;
using System.Linq;
using Dravevio.LogicController;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.ValueConverter;
using Xunit;

namespace Dravevio.LogicController.Tests
{
    public class CoreTests
    {
        [Theory]
        [InlineData("true", Datatype.OneBit)]
        [InlineData("-128", Datatype.OneByteSigned)]
        [InlineData("65535", Datatype.TwoByteUnsigned)]
        [InlineData("-21.5", Datatype.TwoByteFloat)]
        [InlineData("Monday, 12:30:00", Datatype.Time)]
        [InlineData("16711680", Datatype.Color)]
        public void A_value_written_to_xml_parses_back_as_the_same_value_of_its_datatype(string text, Datatype type)
        {
            var value = Value.Parse(text, type);

            // The parsed value has the same runtime type as the datatype's minimum, so parsing
            // yields the datatype's own representation rather than its text.
            Assert.Equal(value.TheValue.GetType(), Value.Min(type).GetType());
            // Round trip: the XML text of the parsed value must parse back to an equal value, for
            // example "-21.5" as TwoByteFloat.
            Assert.Equal(value, Value.Parse(value.TheValue.AsXmlString(), type));
        }

        [Fact]
        public void Values_are_converted_to_their_datatype_and_cast_with_rounding()
        {
            Assert.IsType<ushort>(Value.Create(180, Datatype.TwoByteUnsigned).TheValue);
            // 2.5 becomes 3, not the even 2, so Cast rounds this midpoint up.
            Assert.Equal((byte)3, Value.Cast(2.5, Datatype.OneByteUnsigned).TheValue);
            Assert.Equal(true, Value.Cast(0.1, Datatype.OneBit).TheValue);
            // FourByteFloat keeps 0.1 equal to the double 0.1. A boxed float would not compare
            // equal to it.
            Assert.Equal(0.1, Value.Cast(0.1, Datatype.FourByteFloat).TheValue);
            Assert.False(Value.TryParse("1", Datatype.Time, out _));
            // Unlike Cast, Create neither clamps nor rounds: 300 does not fit OneByteUnsigned, so
            // it throws.
            Assert.Throws<OverflowException>(() => Value.Create(300, Datatype.OneByteUnsigned));
        }

        [Fact]
        public void Ranges_follow_the_knx_datatypes()
        {
            Assert.Equal((byte)3, Value.Max(Datatype.TwoBit));
            Assert.Equal((byte)15, Value.Max(Datatype.FourBit));
            // Compared to 2 decimal places.
            Assert.Equal(-671088.64, (double)Value.Min(Datatype.TwoByteFloat), 2);
            Assert.Equal(Date.MinValue, Value.GetDefault(Datatype.Date).TheValue);
            Assert.Null(Value.GetDefault(Datatype.Any).TheValue);
        }

        [Fact]
        public void A_value_is_new_until_marked_old_and_equal_by_content()
        {
            var value = Value.Create(true);
            Assert.True(value.IsNew);
            Assert.False(value.Clone().AsOld().IsNew);
            // Equality compares content only: a fresh value equals one that is marked old.
            Assert.True(value == Value.Create(true).AsOld());
            Assert.True(value != value.Inverted());
            Assert.Equal(1m, Value.Create(true).As<decimal>());
        }

        [Fact]
        public void An_id_survives_bytes_and_text_and_compares_by_value()
        {
            var id = Id.New();

            // The text form is 36 characters long, and parsing either ToString or AsXmlString must
            // give back an equal id.
            Assert.Equal(36, id.ToString().Length);
            Assert.True(id == Id.FromBytes(id.GetBytes()));
            Assert.True(id == Id.Parse(id.AsXmlString()));
            Assert.True(Id.IsUndefined(null) && Id.IsUndefined(Id.Undefined()) && Id.IsDefined(id));
            // Under ==, an undefined id is equal to null, the same case that Id.IsUndefined
            // accepts.
            Assert.True(Id.Undefined() == null && id != null);
            Assert.Equal(0, id.CompareTo(Id.Parse(id.ToString())));
        }

        [Fact]
        public void The_repository_finds_objects_by_id_and_type_and_a_snapshot_rolls_back()
        {
            var repository = new ObjectRepository();
            var marker = new InMarkerElement("m1");
            repository.Add(marker);

            InMarkerElement found;
            OutMarkerElement wrongType;
            Assert.True(repository.TryLookup(marker.Id, out found));
            // TryLookup also checks the type. The id exists but holds an InMarkerElement, so
            // asking for an OutMarkerElement fails.
            Assert.False(repository.TryLookup(marker.Id, out wrongType));
            Assert.False(repository.TryLookup(Id.New(), out found));
            Assert.Same(marker, repository.GetByName<InMarkerElement>("m1"));

            // Disposing the snapshot undoes the changes made inside it, both the added m2 and the
            // removed marker, which leaves only the marker.
            using (repository.TakeSnapshot())
            {
                repository.Add(new OutMarkerElement("m2"));
                repository.Remove(marker.Id);
            }

            Assert.Same(marker, repository.GetAll().Single());
        }

        [Fact]
        public void A_link_registers_on_its_points_and_removing_it_from_the_layout_unlinks_them()
        {
            var layout = new Layout(new Context(new ComObjectSourceProvider(0), new WebComObjectSourceProvider(), new FakeDatapointProvider()));
            var from = new InMarkerElement("from");
            var to = new OutMarkerElement("to");
            var link = new Link(from.Out, to.In, null);
            layout.AddLink(link);

            Assert.True(to.In.IsLinked && from.Out.IsLinked && to.In.LinkId == link.Id);
            // A link made by CreakeDownloadFake leaves its in point unlinked.
            Assert.False(Link.CreakeDownloadFake(from.Out, new InPoint(Id.New())).InPoint.IsLinked);

            layout.RemoveLink(link);

            Assert.False(to.In.IsLinked || from.Out.IsLinked);
            Assert.Empty(layout.Links);
        }

        [Fact]
        public void The_tick_count_of_a_real_time_clock_set_ahead_does_not_jump_back()
        {
            var clock = new FakeRealTimeClock();
            clock.SetTo(DateTime.Now.AddHours(1));
            var first = clock.TickCount;

            // The second read may be no lower than the first and no more than 1000 above it.
            Assert.InRange(clock.TickCount - first, 0, 1000);
        }
    }
}
