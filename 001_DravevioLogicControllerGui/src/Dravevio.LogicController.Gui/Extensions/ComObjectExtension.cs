/*
 * Labels an IComObject with its first sending group address and a space, then its bit size through
 * Humanizer's ToQuantity. Null gives an empty string, and with no sending address only the size
 * appears.
 */
using System.Linq;
using Dravevio.LogicController.Gui.Properties;
using Humanizer;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class ComObjectExtensions
    {
        public static string CreateDisplayText(this IComObject comObject)
        {
            if (comObject == null)
                return string.Empty;
            var groupAddress = comObject.GroupAddresses.FirstOrDefault(ga => ga.IsSending);
            var formattedGroupAddress = (groupAddress != null ? string.Format("{0} ", groupAddress.Address) : string.Empty);
            return string.Format("{0}{1}", formattedGroupAddress, Resources.Bit.ToQuantity(comObject.SizeInBit));
        }
    }
}
