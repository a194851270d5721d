namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Defines whether a calendar entry has an end
    /// </summary>
    public enum CalendarDurationType
    {
        /// <summary>
        /// NoEnd is 0 and therefore the default value of this enum.
        /// </summary>
        NoEnd = 0,
        WithEnd = 1
    }
}
