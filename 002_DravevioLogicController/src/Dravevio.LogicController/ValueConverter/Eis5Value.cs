/*
 * Holds a double and encodes it as a 16-bit bus float, where bit 15 is the sign, bits 11 to 14 are
 * a four-bit exponent and bits 0 to 10 are the rest of a two's complement mantissa, so value =
 * mantissa × 0.01 × 2^exponent. The ushort and byte[] constructors decode through From. The
 * explicit ushort and byte[] conversions encode through To, which looks for the smallest exponent
 * that fits.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;
   using System.Globalization;

   public struct Eis5Value
   {
      public Eis5Value(double value)
      {
         _value = value;
      }

      public Eis5Value(ushort valueBytes)
      {
         _value = From(valueBytes);
      }

      public Eis5Value(byte[] valueBytes)
      {
         // Byte 0 is the high byte, so { 0x0C, 0x33 } decodes as 0x0C33.
         _value = From((ushort)(valueBytes[0] << 8 | valueBytes[1]));
      }

      public static Eis5Value Max { get { return new Eis5Value(MaxFloat); } }
      public static Eis5Value NaN { get { return new Eis5Value(Invalid); } }
      public static Eis5Value Min { get { return new Eis5Value(MinFloat); } }

      private static double From(ushort valueBytes)
      {
         bool isNegative = (valueBytes & 0x8000) == 0x8000;

         // For negative values the top five bits are forced to 1, so the sign and eleven mantissa
         // bits sign-extend into a short; for example 0x879C becomes 0xFF9C, which is -100.
         var mantissa = (short)(isNegative ? valueBytes | 0xF800 : valueBytes & 0x7ff);
         int exponent = (valueBytes >> 11) & MaxExponent;

         return mantissa * 0.01 * (1 << exponent);
      }

      public static explicit operator double(Eis5Value rhs)
      {
         return rhs._value;
      }

      public static explicit operator ushort(Eis5Value rhs)
      {
         return To(rhs);
      }

      public override string ToString()
      {
         return _value.ToString(CultureInfo.InvariantCulture);
      }

      public static explicit operator byte[](Eis5Value rhs)
      {
         var tmp = (ushort)rhs;

         var valueBytes = new byte[2];
         valueBytes[0] = (byte)(tmp >> 8);
         valueBytes[1] = (byte)(tmp & 0xFF);

         return valueBytes;
      }

      private static bool Overflowed(double value)
      {
         return value < MinFloat || value > MaxFloat;
      }

      private static ushort To(Eis5Value value)
      {
         // Values below -671088.64 or above 670760.96 do not fit even at exponent 15, so they map
         // to Invalid.
         if (Overflowed(value._value))
         {
            return Invalid;
         }

         double mantissa;
         int exponent = FindOptimalExponent(value._value, out mantissa);

         var intMantissa = (short)Math.Round(mantissa, 0, MidpointRounding.AwayFromZero);

         // Rounding can push a mantissa of 2047.5 or more up to 2048, which no longer fits in 12
         // bits.
         if ((intMantissa < -2048) || (intMantissa > 2047))
         {
            return Invalid;
         }

         // Masking with 0x87FF keeps the sign bit and the eleven low mantissa bits; for example
         // 21.5 gives exponent 1 and mantissa 1075, encoded as 0x0C33.
         return (ushort)((exponent << 11) | (intMantissa & 0x87FF));
      }

      private static int FindOptimalExponent(double value, out double mantissa)
      {
         int exponent = 0;
         mantissa = value * 100.0d;

         while (exponent < MaxExponent && (mantissa > 2047 || mantissa < -2048))
         {
            exponent++;
            mantissa /= 2.0d;
         }

         return exponent;
      }

      private const double MinBaseValue = -20.48;
      private const double MaxBaseValue = 20.47;
      private const int MinExponent = 0;
      private const int MaxExponent = 0xF;
      private const ushort Invalid = 0xFFFF & ~0x8000;
      private const double MinFloat = MinBaseValue * 32768.0d;
      private const double MaxFloat = MaxBaseValue * 32768.0d;

      private readonly double _value;
   }
}
