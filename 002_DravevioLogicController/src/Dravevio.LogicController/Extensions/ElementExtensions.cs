/*
 * Writes an element's image to a binary writer, and falls back to a type default when a connection
 * point has no defined value.
 */
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Extensions
{
    public static class ElementExtensions
    {
        /// <summary>
        /// Writes the element id, then each input's id, visibility flag and inversion flag. A value
        /// follows only for hidden inputs, together with the default for the point's data type.
        /// </summary>
        public static void WriteImage(this IElement @this, IBinaryWriter writer)
        {
            writer.Write(@this.Id);
            @this.Ins.Foreach(point =>
                                  {
                                      writer.Write(point.Id);
                                      writer.Write(point.IsVisible);
                                      writer.Write(point.IsInverted);
                                      if (!point.IsVisible)
                                      {
                                          writer.Write(point.Value, Value.GetDefault(point.DataType));
                                      }
                                  });
        }

        public static Value ValueOrDefault(this IElement @this, IConnectionPoint point)
        {
            // An undefined value, meaning a null Value or a null TheValue, is replaced by the
            // default for the point's current datapoint type from the element's context.
            return point.Value.IsUndefined() ? Value.GetDefault(@this.Context.DatapointTypeManager.GetCurrentFor(point).Type.AsDataType()) : point.Value;
        }
    }
}
