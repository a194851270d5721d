/*
 * Datatype helpers: a loose equality that treats Any as a wildcard, and a check that the points of
 * a chain agree on main type and subtype.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class DataTypeExtension
    {
        public static bool IsSameDataType(this Datatype rhs, Datatype lhs)
        {
            // Any on either side matches everything. For example, Any compared with any type gives
            // true; otherwise the two types must be equal.
            return rhs == Datatype.Any || lhs == Datatype.Any || rhs == lhs;
        }

        public static IDatapointTypeFault ValidateDatatype(this IEnumerable<IVisualConnectionPoint> @this, IVisualRuntimeElement element)
        {
            System.Func<IVisualConnectionPoint, DataTypeInfo> getType =
                point => point == null ? null : element.Runtime.Context.DatapointTypeManager.GetCurrentFor(point.Runtime);
            var dataTypes = @this.Select(getType).ToList();
            var datatypes = dataTypes.Select(d => d.Type).ToList();

            // When the distinct main types fail OnceOrZero, the fault lists all of them and quotes
            // the type of the first linked in-point.
            if (!datatypes.Distinct().OnceOrZero())
            {
                return new DatapointTypeFault(DatapointTypeFaultReasons.DifferentMainTypesDetecedInChain, datatypes.Distinct().QuotedNames()
                    , getType(@this.FirstOrDefault(point => point is IVisualInPoint && point.IsLinked)).Type.Quote());
            }

            // Points without a subtype are left out, so plain and subtyped points of the same main
            // type can share a chain.
            var subtypes = dataTypes.Where(info => info.IsSubtyped).Select(d => d.Subtype).ToList();

            DataTypeInfo enforcedType = getType(@this.FirstOrDefault(point => point is IVisualInPoint && point.IsLinked && getType(point).IsSubtyped));
            if (enforcedType != null)
            {
                subtypes.Add(enforcedType.Subtype);
            }

            // Subtypes are compared only after the main types agree, and the fault lists each
            // distinct subtype.
            return subtypes.Distinct().OnceOrZero() ? DatapointTypeFault.Ok : new DatapointTypeFault(DatapointTypeFaultReasons.DifferentSubTypesDetecedInChain, subtypes.Distinct().QuotedNames(), null);
        }
    }
}
