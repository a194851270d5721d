/*
 * Supplies one datapoint type per Datatype enum value. Each type uses its number as name and text,
 * and creates subtypes lazily on request. The type list is built on the first All call and reused
 * afterwards. Each type keeps its own subtype dictionary, so repeated GetSubType calls with the
 * same number return the same object.
 */
namespace Dravevio.LogicController
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class FakeDatapointProvider : IDatapointProvider
    {
        public IEnumerable<IDatapointType> All()
        {
            // Builds the list on the first call and stores it in _all, so later calls return that
            // same list.
            return _all ?? (_all = Enum.GetValues(typeof (Datatype)).Cast<uint>().Select(number => new DatapointType(number)).Cast<IDatapointType>().ToList());
        }

        private class DatapointType : IDatapointType
        {
            private readonly Dictionary<uint, IDatapointSubtype> _subtypes;

            public DatapointType(uint number)
            {
                Number = number;
                // Uses the invariant culture, so number 14 always becomes "14" as both name and
                // text.
                Name = number.ToString(CultureInfo.InvariantCulture);
                Text = Name;
                _subtypes = new Dictionary<uint, IDatapointSubtype>();
            }

            public override string ToString()
            {
                // A type numbered 9 prints as "9.*", meaning all of its subtypes.
                return string.Format("{0}.*", Number);
            }

            public string Name { get; private set; }

            public string Text { get; private set; }

            public IEnumerable<IDatapointSubtype> Subtypes { get { return _subtypes.Values; } }

            /// <summary>
            /// Creates and stores a subtype on first request, so every number is accepted and later
            /// lookups return the same instance.
            /// </summary>
            public IDatapointSubtype GetSubType(uint number)
            {
                IDatapointSubtype subType;
                if (!_subtypes.TryGetValue(number, out subType))
                {
                    subType = new DatapointSubType(this, number);
                    _subtypes.Add(number, subType);
                }

                return subType;
            }

            public uint Number { get; private set; }
        }

        private class DatapointSubType : IDatapointSubtype
        {
            public DatapointSubType(IDatapointType mainType, uint number)
            {
                Number = number;
                MainType = mainType;
            }

            public string Name { get; private set; }

            public string Text { get; private set; }

            public uint Number { get; private set; }

            public IDatapointType MainType { get; private set; }

            public override string ToString()
            {
                // The text comes from DataTypeInfo built from the main type and this subtype.
                return DataTypeInfo.For(MainType, this).AsNumberString();
            }
        }

        private List<IDatapointType> _all;
    }
}
