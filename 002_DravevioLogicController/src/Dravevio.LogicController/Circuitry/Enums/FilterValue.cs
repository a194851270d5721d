namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The value that shall be filtered
    /// </summary>
    public enum FilterValue
    {
        /// <summary>
        /// None is 0 and therefore the default value of this enum.
        /// </summary>
        None = 0,
        Zero = 1,
        One = 2
    }
}
