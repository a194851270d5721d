/*
 * Indexes communication objects by number and bit size, packing both into one unsigned key as
 * number × 1000 + size. Lookups return either one object by exact number and size or all size
 * variants of a number in the order of BitSize.All. The lowest and highest numbers are fixed when
 * the repository is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController
{
    public class ComObjectRepository
    {
        private readonly Dictionary<Key, IComObject> _repository;

        public ComObjectRepository(IEnumerable<IComObject> objects)
        {
            // ToDictionary throws if two objects share both number and size.
            _repository = objects.ToDictionary(o => new Key(o.Number, o.SizeInBit));
            // With no objects, both bounds are 0.
            HighestNumber = _repository.Any() ? _repository.Keys.Max(key => key.Number) : 0;
            LowestNumber = _repository.Any() ? _repository.Keys.Min(key => key.Number) : 0;
        }

        public uint HighestNumber { get; private set; }

        public uint LowestNumber { get; private set; }

        public IEnumerable<IComObject> Active()
        {
            return _repository.Values.Where(comObject => comObject.IsActive);
        }

        public IComObject Get(uint number, int sizeInBit)
        {
            // The dictionary indexer throws KeyNotFoundException for a number and size pair that
            // has no object.
            return _repository[new Key(number, sizeInBit)];
        }

        /// <summary>
        /// Yields lazily and skips sizes that this number has no object for.
        /// </summary>
        public IEnumerable<IComObject> Get(uint number)
        {
            foreach (int sizeInBits in BitSize.All)
            {
                IComObject foundComObject;
                if (_repository.TryGetValue(new Key(number, sizeInBits), out foundComObject))
                {
                    yield return foundComObject;
                }
            }
        }

        public IEnumerable<IComObject> GetExcept(uint number, int sizeToExclude)
        {
            return Get(number).Where(co => co.SizeInBit != sizeToExclude);
        }

        /// <summary>
        /// Equality and hashing use only the packed value, so two keys built from the same number
        /// and size are equal and land in the same bucket.
        /// </summary>
        private class Key : IEquatable<Key>
        {
            private readonly uint _key;

            public bool Equals(Key other)
            {
                if (ReferenceEquals(null, other))
                {
                    return false;
                }
                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                return _key == other._key;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (obj.GetType() != GetType())
                {
                    return false;
                }
                return Equals((Key) obj);
            }

            public override int GetHashCode()
            {
                return (int) _key;
            }

            public static bool operator ==(Key left, Key right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(Key left, Key right)
            {
                return !Equals(left, right);
            }

            /// <summary>
            /// Takes an already packed value as is, without multiplying.
            /// </summary>
            public Key(uint key)
            {
                _key = key;
            }

            public Key(uint number, int sizeInBit)
            {
                _key = MakeKey(number, sizeInBit);
            }

            /// <summary>
            /// Decodes the packed value: for key 5016, Number is 5016 / 1000 = 5 and SizeInBit is
            /// 5016 % 1000 = 16, which round-trips only for sizes below 1000.
            /// </summary>
            public uint Number
            {
                get { return (_key / 1000); }
            }

            public int SizeInBit
            {
                get
                {
                    return (int) (_key % 1000);
                }
            }

            private uint MakeKey(uint number, int sizeInBit)
            {
                // A uint plus an int is evaluated as long.
                var plainKey = ((number * 1000) + sizeInBit);
                // The unchecked cast keeps only the low 32 bits instead of throwing when the sum
                // does not fit.
                return unchecked((uint) plainKey);
            }
        }
    }
}
