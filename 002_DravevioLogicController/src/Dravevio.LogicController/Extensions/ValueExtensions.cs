/*
 * Null-aware checks on Value: a null Value and a Value whose TheValue is null both count as
 * undefined.
 */
using System;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Extensions
{
    public static class ValueExtensions
    {
        public static Value WithDefault(this Value @this, Func<Datatype> dataType)
        {
            // The dataType function is called only when a default is actually needed.
            return @this == null || @this.TheValue == null ? Value.GetDefault(dataType()) : @this;
        }

        public static bool IsDefined(this Value @this)
        {
            return @this != null && @this.TheValue != null;
        }

        public static bool IsUndefined(this Value @this)
        {
            return !@this.IsDefined();
        }
    }
}
