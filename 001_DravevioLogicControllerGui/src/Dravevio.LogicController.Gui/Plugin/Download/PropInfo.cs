/*
 * Describes one device property: its id, its data type, and whether it is an array and how large.
 */
using Dravevio.LogicController.Gui.Plugin.Download;
using Knx.Ets.Common.Types.Enumerations;

namespace Dravevio.LogicController.Gui.Plugin.Download
{
    public class PropInfo
    {
        public byte Id;
        public PropType Type;
        public bool IsArray;
        public byte ArraySize;
    }
}
