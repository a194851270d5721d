namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Defines whether a change is absolute or relative
    /// </summary>
    public enum ChangeDefined
    {
        /// <summary>
        /// Absolute is 0 and therefore the default value of this enum.
        /// </summary>
        Absolute = 0,
        Relative = 1
    }
}
