/*
 * Describes a datapoint data type as a main type plus an optional subtype, compared by value. The
 * private constructor means instances come only from the For factories or from ForNumberString.
 * AsNumberString and ForNumberString convert to and from the "type.subtype" text form, where "*"
 * stands for no subtype. AreAssignable treats a missing subtype as matching any subtype of the
 * same main type.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using Dravevio.LogicController.Properties;

namespace Dravevio.LogicController
{
	public class DataTypeInfo
	{
		private IDatapointType _type;
		private IDatapointSubtype _subtype;

		protected bool Equals(DataTypeInfo other)
		{
			return Equals(_type, other._type) && Equals(_subtype, other._subtype);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			       return false;
			if (ReferenceEquals(this, obj))
			       return true;
			if (obj.GetType() != this.GetType())
			       return false;
			return Equals((DataTypeInfo) obj);
		}

		public override int GetHashCode()
		{
			// Null parts add 0, so the hash stays consistent with Equals, which compares both
			// fields.
			return ((_type != null ? _type.GetHashCode() : 0) * 397) ^ (IsSubtyped ? _subtype.GetHashCode() : 0);
		}

		public static bool operator ==(DataTypeInfo left, DataTypeInfo right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(DataTypeInfo left, DataTypeInfo right)
		{
			return !Equals(left, right);
		}

		public static DataTypeInfo For([NotNull] IDatapointType type, IDatapointSubtype subtype = null)
		{
			DataTypeInfo value = new DataTypeInfo();
			value._type = type;
			value._subtype = subtype;
			return value;
		}

		/// <summary>
		/// The main type is taken from the subtype itself, so the two always agree.
		/// </summary>
		public static DataTypeInfo For([NotNull] IDatapointSubtype subtype)
		{
			DataTypeInfo value = new DataTypeInfo();
			value._type = subtype != null ? subtype.MainType : (IDatapointType)null;
			value._subtype = subtype;
			return value;
		}

		private DataTypeInfo()
		{
		}

		public bool IsSubtyped
		{
			get
			{
				return _subtype != null;
			}
		}

		public IDatapointType Type
		{
			get
			{
				return _type;
			}
		}

		public IDatapointSubtype Subtype
		{
			get
			{
				return _subtype;
			}
		}

		public string AsNumberString()
		{
			if (_type == null)
				return null;
			// For example, type 9 with subtype 1 gives "9.1", and type 9 without a subtype gives
			// "9.*".
			return String.Format("{0}.{1}", _type.Number, IsSubtyped ? _subtype.Number.ToString(CultureInfo.InvariantCulture) : "*");
		}

		public bool IsAssignableTo(DataTypeInfo other)
		{
			return AreAssignable(this, other);
		}

		/// <summary>
		/// Main types must be the same instance. For example, "9.*" and "9.1" are assignable both
		/// ways, but "9.1" and "9.2" are not.
		/// </summary>
		public static bool AreAssignable(DataTypeInfo one, DataTypeInfo other)
		{
			if (!ReferenceEquals(one._type, other._type)) return false;
			if (!one.IsSubtyped || !other.IsSubtyped) return true;
			return ReferenceEquals(one._subtype, other._subtype);
		}

		public static DataTypeInfo ForNumberString(string value, Func<uint, IDatapointType> getType)
		{
			// The result has a null type, so AsNumberString returns null and ToString returns
			// "<n/a>".
			if (String.IsNullOrEmpty(value)) return new DataTypeInfo();

			String[] end = value.Split('.');

			IDatapointType type = getType(Convert.ToUInt32(end[0]));
			DataTypeInfo info = new DataTypeInfo();
			info._type = type;
			// "*" yields no subtype; any other number is resolved through the main type's
			// GetSubType.
			info._subtype = end[1] != "*" ? type.GetSubType(Convert.ToUInt32(end[1])) : null;

			return info;
		}

		public override string ToString()
		{
			if (_type != null)
				return String.Format("{0} {1}", AsNumberString(), IsSubtyped ? _subtype.Text : _type.Text);
			else
				return "<n/a>";
		}
	}
}
