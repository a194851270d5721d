/*
 * Builds quoted display names for datapoint types, subtypes and datatypes, either one at a time or
 * as comma-separated lists. Interface-typed values are named through DataTypeInfo, while concrete
 * master-data types are formatted from their numbers and text. A null argument yields
 * ObjectExtensions.Quote(null) in every overload except the single-Datatype one.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Knx.Ets.Sdk.MasterData;

namespace Dravevio.LogicController.Gui.Extensions
{
  public static class DatapointTypeExtensions
  {
    public static string QuotedName(this IDatapointType @this)
    {
      return @this != null ? DataTypeInfo.For(@this).Quote() : ObjectExtensions.Quote(null);
    }

    public static string QuotedName(this IDatapointSubtype @this)
    {
      return @this != null ? DataTypeInfo.For(@this).Quote() : ObjectExtensions.Quote(null);
    }

    public static string QuotedName(this DatapointType @this)
    {
      // Type number 5 with text X gives "5.* X" before quoting.
      return @this != null ? string.Format("{0}.* {1}", @this.Number, @this.Text).Quote() : ObjectExtensions.Quote(null);
    }

    public static string QuotedName(this DatapointSubtype @this)
    {
      // Subtype 3 of type 5 with text X gives "5.3 X" before quoting.
      return @this != null ? string.Format("{0}.{1} {2}", @this.Parent.Number, @this.Number, @this.Text).Quote() : ObjectExtensions.Quote(null);
    }

    public static string QuotedNames(this IEnumerable<IDatapointType> @this)
    {
      return @this != null ? @this.AsString(", ", type => type.QuotedName()) : ObjectExtensions.Quote(null);
    }

    public static string QuotedNames(this IEnumerable<IDatapointSubtype> @this)
    {
      return @this != null ? @this.AsString(", ", type => type.QuotedName()) : ObjectExtensions.Quote(null);
    }

    public static string QuotedNames(this IEnumerable<DatapointType> @this)
    {
      return @this != null ? @this.AsString(", ", type => type.QuotedName()) : ObjectExtensions.Quote(null);
    }

    public static string QuotedNames(this IEnumerable<DatapointSubtype> @this)
    {
      return @this != null ? @this.AsString(", ", type => type.QuotedName()) : ObjectExtensions.Quote(null);
    }

    public static string QuotedName(this Datatype @this, IDatatypeQueryProvider provider)
    {
      // Any is answered with the unknown-datapoint resource text instead of a lookup through the
      // provider.
      if (@this == Datatype.Any) return ElementText.DatapointUnknown.Quote();
      return DataTypeInfo.For(provider.Manager.GetFor(@this)).Quote();
    }

    public static string QuotedNames(this IEnumerable<Datatype> @this, IDatatypeQueryProvider provider)
    {
      // Unlike the other list overloads, this also passes AsString a count of 4 and a newline.
      return @this != null ? @this.AsString(", ", 4, System.Environment.NewLine, type => type.QuotedName(provider)) : ObjectExtensions.Quote(null);
    }
  }
}
