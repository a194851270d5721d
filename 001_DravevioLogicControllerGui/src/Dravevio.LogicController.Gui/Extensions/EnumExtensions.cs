/*
 * Enum helpers that look up localized names through resource classes and build an out-of-range
 * error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The names of the values of an enum, localized by its resource "&lt;Enum&gt;Names" where there is one.
        /// </summary>
        public static IEnumerable<string> GetNames(this Type enumType)
        {
            // The resource class is looked up by name in ErrorText's namespace, e.g. enum
            // OutputWriteBehavior gives OutputWriteBehaviorNames; if no such class is found, the
            // result is null.
            var resources = Type.GetType(typeof(ErrorText).Namespace + "." + enumType.Name + "Names");
            // NonPublic is included because generated resource classes make ResourceManager
            // internal.
            var manager = resources == null ? null : (ResourceManager)resources.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null);
            // Names missing from the resources stay unlocalized.
            return Enum.GetNames(enumType).Select(name => manager == null ? name : manager.GetString(name) ?? name).ToList();
        }

        public static string InvalidEnumValueErrorText(this Enum @this)
        {
            var values = Enum.GetValues(@this.GetType()).Cast<object>().ToList();
            // The range shows the smallest and largest defined values, not the bounds of the
            // underlying type.
            return string.Format(ErrorText.EnumOutOfRange, @this, values.Min(), values.Max());
        }

        public static string Name(this ValueConverter.DayOfWeek @this)
        {
            return DayOfWeekNames.ResourceManager.GetString(@this.ToString(), DayOfWeekNames.Culture);
        }
    }
}
