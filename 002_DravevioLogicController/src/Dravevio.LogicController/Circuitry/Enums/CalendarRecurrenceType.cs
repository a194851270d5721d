namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The recurrence pattern of a calendar entry
    /// </summary>
    public enum CalendarRecurrenceType
    {
        /// <summary>
        /// Values are explicit, so adding or reordering members keeps existing numbers unchanged.
        /// </summary>
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Yearly = 3
    }
}
