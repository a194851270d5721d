/*
 * Packs a 24-bit RGB colour into one byte per channel and converts it to and from an unsigned
 * integer laid out as 0x00RRGGBB. The uint constructor and AsUint undo each other, and comparison,
 * ToString and Parse all go through that packed value, so ordering and text form follow the
 * integer. Equality and hashing use the three channels directly.
 */
using System;
using System.Linq;


namespace Dravevio.LogicController.ValueConverter
{
  public struct Color : IComparable<Color>, IComparable
  {

    public Color(byte red, byte green, byte blue)
    {
      _red = red;
      _green = green;
      _blue = blue;
    }

    public static Color Empty
    {
      get
      {
        return new Color(0);
      }
    }

    public static Color MinValue
    {
      get
      {
        return new Color(0);
      }
    }
    public static Color MaxValue
    {
      get
      {
        return new Color(16777215); // hex 0xFFFFFF
      }
    }
    private byte _red;
    private byte _green;
    private byte _blue;

    public Color(uint value) : this()
    {
      // Reversing on little-endian hosts puts the most significant byte at index 0, so 0x123456
      // gives red 0x12, green 0x34 and blue 0x56.
      var colors = BitConverter.IsLittleEndian
                     ? BitConverter.GetBytes(value).Reverse().ToArray()
                     : BitConverter.GetBytes(value);

      // Index 0, the top byte, is dropped, so 0x01FFFFFF yields the same colour as MaxValue.
      _red = colors[1];
      _green = colors[2];
      _blue = colors[3];
    }
    #region operators
    public static explicit operator Color(uint value)
    {
      return new Color(value);
    }

    public static explicit operator uint(Color color)
    {
      return color.AsUint();
    }

    #endregion operators

    public byte Red
    {
      get
      {
        return _red;
      }
      set
      {
        _red = value;
      }
    }

    public byte Green
    {
      get
      {
        return _green;
      }
      set
      {
        _green = value;
      }
    }

    public byte Blue
    {
      get
      {
        return _blue;
      }
      set
      {
        _blue = value;
      }
    }

    #region representations
    public override string ToString()
    {
      return AsUint().ToString();
    }
    #endregion representations
    #region comparisions

    /// <summary>
    /// Because red sits in the highest byte, red decides the order first, then green, then blue.
    /// </summary>
    public int CompareTo(Color other)
    {
      return AsUint().CompareTo(other.AsUint());
    }

    public int CompareTo(object obj)
    {
      return CompareTo((Color)obj);
    }

    #endregion comparisions

    public uint AsUint()
    {
      // The leading zero byte keeps the result at most 0xFFFFFF.
      var bytes = new byte[4] { 0x00, _red, _green, _blue };


      return BitConverter.ToUInt32(BitConverter.IsLittleEndian
                                     ? bytes.Reverse().ToArray()
                                     : bytes, 0);
    }

    /// <summary>
    /// Expects the decimal text that ToString writes, such as "16777215", not hex.
    /// </summary>
    public static Color Parse(String value)
    {
      return new Color(UInt32.Parse(value));
    }

    #region object overrides
    public static bool operator ==(Color c1, Color c2)
    {
      return (c1.Equals(c2));
    }
    public static bool operator !=(Color c1, Color c2)
    {
      return !(c1.Equals(c2));
    }

    public bool Equals(Color other)
    {
      return _red == other._red && _green == other._green && _blue == other._blue;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
        return false;

      return obj is Color && Equals((Color)obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Hashes the same three channels Equals compares, so equal colours hash alike.
        int hashCode = _red;
        hashCode = (hashCode * 397) ^ _green;
        hashCode = (hashCode * 397) ^ _blue;

        return hashCode;
      }
    }
    #endregion object overrides

  }

}
