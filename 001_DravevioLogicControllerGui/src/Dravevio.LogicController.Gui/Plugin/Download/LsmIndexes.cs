namespace Dravevio.LogicController.Gui.Plugin.Download
{
    /// <summary>
    /// The load state machines of the device's load procedure; the layout image (Nikki) is loaded into the fourth.
    /// </summary>
    public enum LsmIndexes : byte
    {
        /// <summary>
        /// Also used as the object index and the interface object reference of the layout image.
        /// </summary>
        Nikki = 4
    }
}
