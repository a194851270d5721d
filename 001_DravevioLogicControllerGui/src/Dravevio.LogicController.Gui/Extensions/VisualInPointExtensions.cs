/*
 * Helpers for visual connection points: filtering visible inputs, storing a fixed value on hidden
 * inputs, and checking that a linked point's current datatype info fits the info on the other end
 * of each link. Each check returns DatapointTypeFault.Ok or a SubTypesOfDifferentMainTypes fault
 * that lists the quoted infos involved.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Ets.Sdk.Devices.ApplicationProgram.ComObjects;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class VisualInPointExtensions
    {
        public static IEnumerable<IVisualInPoint> Visible(this IEnumerable<IVisualInPoint> @this)
        {
            return @this.Where(i => i.IsVisible);
        }

        public static void SetValueForInvisibleUntyped<T>(this IVisualInPoint @this, T value, DatapointTypeManager datapointTypeManager)
        {
            // Visible inputs get null; hidden inputs store the value. The hidden input's current
            // type is then reset to the main datapoint type of its runtime value's datatype, with
            // null as the second argument to DataTypeInfo.For.
            @this.Value = @this.IsVisible ? null : (object)value;
            if (!@this.IsVisible)
            {
                var type = datapointTypeManager.GetFor(@this.RuntimeIn.Value.DataType);
                datapointTypeManager.UpdateCurrentType(@this.RuntimeIn, DataTypeInfo.For(type, null));
            }
        }

        public static DatapointTypeFault ValidateDataType(this IVisualInPoint @this)
        {
            // An unlinked point has nothing to compare with and always passes.
            if (!@this.IsLinked) return DatapointTypeFault.Ok;
            var runtime = @this.Element.Runtime;
            var thisType = runtime.Context.DatapointTypeManager.GetCurrentFor(@this.Runtime);
            var otherType = runtime.Context.DatapointTypeManager.GetCurrentFor(runtime.Context
                                                                                            .Repository.Lookup<ILink>(@this.LinkId).OutPoint);
            // The check runs in one direction only: this input's info must be assignable to the
            // info of the output that feeds it.
            if (!thisType.IsAssignableTo(otherType))
                return new DatapointTypeFault(DatapointTypeFaultReasons.SubTypesOfDifferentMainTypes,
                    new[] { thisType, otherType }.Quote(),
                    null);
            return DatapointTypeFault.Ok;
        }

        public static DatapointTypeFault ValidateDataType(this IVisualOutPoint @this)
        {
            if (!@this.IsLinked) return DatapointTypeFault.Ok;
            var runtime = @this.Element.Runtime;
            var thisType = runtime.Context.DatapointTypeManager.GetCurrentFor(@this.Runtime);
            var otherTypes = @this.LinkIds.Select(id => runtime.Context.DatapointTypeManager.GetCurrentFor(runtime.Context
                                                                                            .Repository.Lookup<ILink>(id).InPoint));
            // Every linked input's info must pass thisType.IsAssignableTo. For example, with three
            // links where two inputs share an info, the fault lists those two once plus this
            // output's info, because Distinct removes the repeat.
            if (!otherTypes.All(thisType.IsAssignableTo))
                return new DatapointTypeFault(DatapointTypeFaultReasons.SubTypesOfDifferentMainTypes,
                    new List<DataTypeInfo>(otherTypes) { thisType }.Distinct().Quote());
            return DatapointTypeFault.Ok;
        }

    }
}
