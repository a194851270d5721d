/*
 * Produces a random Value for a given Datatype, drawing every number from one lazily created
 * Random instance. The time and date cases keep their fields inside the limits the Time and
 * DateTime constructors check. The two-byte float, four-byte unsigned, four-byte float and color
 * cases build their values from raw random bytes.
 */
namespace Dravevio.LogicController
{
   using System;

   using Dravevio.LogicController.ValueConverter;

   public static class ValueRandomizer
   {
      private static Random _random;

      public static Random Rand
      {
         get
         {
            // The instance is created on first access and then reused, so repeated calls do not
            // reseed from the clock.
            return _random ?? (_random = new Random());
         }
      }

      private static byte[] NextRandomBytes(int count)
      {
         var result = new byte[count];
         Rand.NextBytes(result);
         return result;
      }

      public static Value Random(Datatype type)
      {
         switch (type)
         {
            case Datatype.OneBit:
               // The result is true when Next returns an odd number.
               return Value.Create(Rand.Next() % 2 == 1, type);

            case Datatype.TwoBit:
               return Value.Create((byte)Rand.Next(0, 3), type);

            case Datatype.FourBit:
               return Value.Create((byte)Rand.Next(0, 15), type);

            case Datatype.OneByteUnsigned:
               return Value.Create((byte)Rand.Next(byte.MinValue, byte.MaxValue), type);

            case Datatype.OneByteSigned:
               return Value.Create((sbyte)Rand.Next(sbyte.MinValue, sbyte.MaxValue), type);

            case Datatype.TwoByteUnsigned:
               return Value.Create((ushort)Rand.Next(ushort.MinValue, ushort.MaxValue), type);

            case Datatype.TwoByteSigned:
               return Value.Create((short)Rand.Next(short.MinValue, short.MaxValue), type);

            case Datatype.TwoByteFloat:
               // Every two-byte pattern decodes to a finite double, so any random bytes give a
               // usable sample.
               return Value.Create((double)new Eis5Value(NextRandomBytes(2)), type);

            case Datatype.Time:
               return Value.Create(
                  new Time(
                   (ValueConverter.DayOfWeek)(byte)Rand.Next(0, 7),
                   (byte)Rand.Next(0, 23),
                   (byte)Rand.Next(0, 59),
                   (byte)Rand.Next(0, 59)), type);

            case Datatype.Date:
               // Days stay below 28, so the date exists in every month.
               return Value.Create(new DateTime(Rand.Next(1990, 2089), Rand.Next(1, 12), Rand.Next(1, 28)), type);

            case Datatype.FourByteUnsigned:
               return Value.Create(BitConverter.ToUInt32(NextRandomBytes(4), 0), type);

            case Datatype.FourByteSigned:
               return Value.Create(Rand.Next(int.MinValue, int.MaxValue), type);

            case Datatype.FourByteFloat:
               // Random bit patterns can decode to NaN or infinity.
               return Value.Create(BitConverter.ToSingle(NextRandomBytes(4), 0), type);

            case Datatype.DateTime:
               // Years from 1900 to 2154 keep the year offset that DateTimeValueConverter writes
               // inside one byte, from 0 to 254.
               return Value.Create(new DateTime(
                  Rand.Next(1900, 2155),
                  Rand.Next(1, 12),
                  Rand.Next(1, 28),
                  Rand.Next(0, 23),
                  Rand.Next(0, 59),
                  Rand.Next(0, 59)), type);

            case Datatype.Color:
               return Value.Create(BitConverter.ToUInt32(NextRandomBytes(4), 0), type);

            default:
               // Types without a case throw ArgumentOutOfRangeException carrying the requested
               // type.
               throw new ArgumentOutOfRangeException("type", type, null);
         }
      }
   }
}
