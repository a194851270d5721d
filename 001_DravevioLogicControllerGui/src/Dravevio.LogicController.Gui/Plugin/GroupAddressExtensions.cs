/*
 * Formats an ETS SDK group address in the style set on its parent project: the two-level string,
 * the three-level string, or the numeric string for the free style. A null address or any other
 * style yields null, and the style is read again on every call.
 */
using Knx.Ets.Common.Types.Enumerations;

namespace Dravevio.LogicController.Gui.Plugin
{
    public static class GroupAddressExtensions
    {
        public static string ToStyleDependentString(this Knx.Ets.Sdk.Project.GroupAddress groupAddress)
        {
            if (groupAddress == null)
            {
                return null;
            }
            switch (groupAddress.ParentProject.GroupAddressStyle)
            {
                case GroupAddressStyle.TwoLevel:
                    return groupAddress.AddressValue.TwoLevelString;
                case GroupAddressStyle.ThreeLevel:
                    return groupAddress.AddressValue.ThreeLevelString;
                case GroupAddressStyle.Free:
                    return groupAddress.AddressValue.NumericString;
                default:
                    return null;
            }
        }
    }
}
