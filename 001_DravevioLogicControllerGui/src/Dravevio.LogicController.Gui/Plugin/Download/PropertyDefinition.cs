namespace Dravevio.LogicController.Gui.Plugin.Download
{
    /// <summary>
    /// The interface object property that holds the data of type <typeparamref name="T"/> of a loaded object: for a
    /// segment's bytes the KNX table property (PID_TABLE).
    /// </summary>
    public static class PropertyDefinition<T>
    {
        /// <summary>
        /// Property id of the layout image segment that CreateImage writes.
        /// </summary>
        public static readonly byte ID = 23;
    }
}
