/*
 * Converts datapoint types and raw numbers to Datatype values by casting the number, and checks
 * assignability where null on either side matches anything.
 */
namespace Dravevio.LogicController.Extensions
{
    public static class DatapointTypeExtensions
    {
        public static Datatype AsDataType(this IDatapointType @this)
        {
            // A missing datapoint type maps to Any.
            if (@this == null)
                return Datatype.Any;
            return (Datatype) @this.Number;
        }

        public static Datatype AsDataType(this uint @this)
        {
            return (Datatype) @this;
        }

        public static bool IsAssignableType(this IDatapointType @this, IDatapointType other)
        {
            // Types must be the same instance unless either side is null; subtypes below compare
            // with Equals instead.
            return @this == null || other == null || @this == other;
        }

        public static bool IsAssignableSubtype(this IDatapointSubtype @this, IDatapointSubtype other)
        {
            return @this == null || other == null || @this.Equals(other);
        }
    }
}
