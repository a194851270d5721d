namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Defines how a daily calendar recurrence is repeated
    /// </summary>
    public enum CalendarRecurenceDailyType
    {
        /// <summary>
        /// EveryXDays is 0 and therefore the default value of this enum.
        /// </summary>
        EveryXDays = 0,
        OnWeekdays = 1
    }
}
