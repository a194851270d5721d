/*
 * Maps the controller's Datatype values to CLR types and builds generic type names.
 * TypeFactory.GetFor supplies the CLR type that MakeType uses to close a generic type over a
 * datatype. The name helpers strip or rebuild the generic arity suffix that the runtime puts in
 * Type.Name.
 */
using System;
using System.Linq;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Extensions
{
  public static class TypeExtensions
  {
    public static class TypeFactory
    {
      /// <summary>
      /// Several datatypes share one CLR type: TwoBit, FourBit and OneByteUnsigned all give Byte,
      /// and both float sizes give Double. Any unlisted value throws ArgumentOutOfRangeException.
      /// </summary>
      public static Type GetFor(Datatype dataType)
      {
        switch (dataType)
        {
          case Datatype.OneBit:
            return typeof(Boolean);
          case Datatype.TwoBit:
            return typeof(Byte);
          case Datatype.FourBit:
            return typeof(Byte);
          case Datatype.OneByteUnsigned:
            return typeof(Byte);
          case Datatype.OneByteSigned:
            return typeof(SByte);
          case Datatype.TwoByteUnsigned:
            return typeof(UInt16);
          case Datatype.TwoByteSigned:
            return typeof(Int16);
          case Datatype.TwoByteFloat:
            return typeof(Double);
          case Datatype.FourByteUnsigned:
            return typeof(UInt32);
          case Datatype.FourByteSigned:
            return typeof(Int32);
          case Datatype.FourByteFloat:
            return typeof(Double);
          case Datatype.Time:
            return typeof(Time);
          case Datatype.Date:
            return typeof(Date);
          case Datatype.DateTime:
            return typeof(DateTime);
          case Datatype.Color:
            return typeof(Color);
          default:
            throw new ArgumentOutOfRangeException("dataType");
        }
      }
    }

    public static String GetNameWithoutGenericAppendix(this Type t)
    {
      var name = t.Name;           //ClassName`3 
      // A generic Type.Name ends in a backtick and a parameter count, so "Dictionary`2" becomes
      // "Dictionary". Non-generic names pass through unchanged.
      var index = name.IndexOf('`');
      return index == -1 ? name : name.Substring(0, index);
    }

    public static String GetNameWithGenericAppendix(this Type type)
    {
      if (type.IsGenericType)
      {
        // Recurses into the arguments, so Dictionary<String, List<Int32>> is rendered as
        // "Dictionary<String, List<Int32>>".
        return String.Format("{0}<{1}>",
          type.GetNameWithoutGenericAppendix(),
          String.Join(", ", type.GetGenericArguments().Select(t => t.GetNameWithGenericAppendix())));
      }

      return type.Name;
    }

    public static Type MakeType(this Type @this, Datatype dataType)
    {
      // Supplies exactly one type argument, so MakeGenericType needs a generic definition with one
      // parameter. For example, an open Foo<> with FourByteSigned yields Foo<Int32>. Non-generic
      // types are returned unchanged.
      return @this.IsGenericType ? @this.MakeGenericType(TypeFactory.GetFor(dataType)) : @this;
    }
  }
}
