/*
 * Wraps a Guid as an orderable identifier compared by value, which converts to and from bytes and
 * strings, with Guid.Empty standing for an undefined id. Equals, GetHashCode and CompareTo compare
 * only the Guid, while the == operator also treats null and any undefined id as equal.
 */
using System;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Identifies every object of a layout (elements, connection points, links). Backed by a <see cref="Guid"/>.
    /// </summary>
    public class Id : IEquatable<Id>, IComparable<Id>, IComparable
    {
        private readonly Guid _value;

        private Id(Guid value)
        {
            _value = value;
        }

        /// <summary>
        /// The number of bytes of an id
        /// </summary>
        public static int Size
        {
            // Matches the 16 bytes that GetBytes returns and FromBytes takes.
            get { return 16; }
        }

        public static Id New()
        {
            return new Id(Guid.NewGuid());
        }

        public static Id Undefined()
        {
            return new Id(Guid.Empty);
        }

        public static bool IsUndefined(Id id)
        {
            return ReferenceEquals(id, null) || id._value == Guid.Empty;
        }

        public static bool IsDefined(Id id)
        {
            return !IsUndefined(id);
        }

        public static Id Parse(string id)
        {
            return new Id(Guid.Parse(id));
        }

        public static Id FromBytes(byte[] bytes)
        {
            // The Guid constructor needs exactly 16 bytes and throws otherwise.
            return new Id(new Guid(bytes));
        }

        public byte[] GetBytes()
        {
            return _value.ToByteArray();
        }

        public string XmlString()
        {
            return ToString();
        }

        public override string ToString()
        {
            // The D format gives 32 hex digits in hyphen-separated groups, which Parse reads back.
            return _value.ToString("D");
        }

        public bool Equals(Id other)
        {
            return !ReferenceEquals(other, null) && _value == other._value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Id);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public int CompareTo(Id other)
        {
            // A null other sorts first: any id compares greater than null.
            return ReferenceEquals(other, null) ? 1 : _value.CompareTo(other._value);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as Id);
        }

        /// <summary>
        /// An undefined id stands for no id: it equals null
        /// </summary>
        public static bool operator ==(Id left, Id right)
        {
            // Id.Undefined() == null is true here, while Id.Undefined().Equals(null) is false. Two
            // undefined ids are equal both ways, since they share Guid.Empty.
            return Equals(left, right) || IsUndefined(left) && IsUndefined(right);
        }

        public static bool operator !=(Id left, Id right)
        {
            return !(left == right);
        }
    }
}
