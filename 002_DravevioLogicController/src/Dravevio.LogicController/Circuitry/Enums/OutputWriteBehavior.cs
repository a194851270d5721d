namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Defines when an output writes its value
    /// </summary>
    public enum OutputWriteBehavior
    {
        /// <summary>
        /// No member has the value 0, so a default-initialized field holds neither named behavior.
        /// </summary>
        WriteOnChange = 1,
        WriteAlways = 2
    }
}
