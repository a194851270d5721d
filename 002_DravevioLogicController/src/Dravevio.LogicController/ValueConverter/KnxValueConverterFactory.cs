/*
 * Looks up the converter for a Datatype in one static table shared by every factory instance, so
 * each call for a given type returns the same converter object. The table has fifteen entries,
 * covering bit, integer, float, time, date, date-time and color types.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;
   using System.Collections.Generic;

   public class KnxValueConverterFactory : IKnxValueConverterFactory
   {
      public IKnxValueConverter GetFor(Datatype type)
      {
         IKnxValueConverter converter;
         if (_converters.TryGetValue(type, out converter))
         {
            return converter;
         }

         // A Datatype without an entry raises ArgumentException naming that type, instead of
         // returning null.
         throw new ArgumentException(string.Format("no conveter available for data type {0}", type));
      }

      /// <summary>
      /// The table is built once, when the class is first used, and its converters stay in place
      /// for the life of the process.
      /// </summary>
      private static readonly Dictionary<Datatype, IKnxValueConverter> _converters = new Dictionary<Datatype, IKnxValueConverter>
      {
         { Datatype.OneBit,          new OneBitValueConverter() },
         { Datatype.TwoBit,          new TwoBitValueConverter() },
         { Datatype.FourBit,         new FourBitValueConverter() },

         { Datatype.OneByteSigned,   new OneByteSignedValueConverter() },
         { Datatype.OneByteUnsigned, new OneByteUnsignedValueConverter() },
         { Datatype.TwoByteSigned,   new TwoByteSignedValueConverter() },
         { Datatype.TwoByteUnsigned, new TwoByteUnsignedValueConverter() },
         { Datatype.TwoByteFloat,    new TwoByteFloatValueConverter() },
         { Datatype.FourByteSigned,  new FourByteSignedValueConverter() },
         { Datatype.FourByteUnsigned,new FourByteUnsignedValueConverter() },
         { Datatype.FourByteFloat,   new FourByteFloatValueConverter() },

         { Datatype.Time,            new TimeValueConverter() },
         { Datatype.Date,            new DateValueConverter() },
         { Datatype.DateTime,        new DateTimeValueConverter() },

         { Datatype.Color,           new ColorValueConverter() },
      };
   }
}
