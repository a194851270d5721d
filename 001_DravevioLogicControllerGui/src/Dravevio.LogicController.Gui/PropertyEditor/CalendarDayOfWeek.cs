namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;

    /// <summary>
    /// The week days of a weekly recurring calendar, as the calendar's day flags.
    /// </summary>
    [Flags]
    public enum CalendarDayOfWeek : uint
    {
        /// <summary>
        /// One bit per day, so days combine. Monday | Friday is 17, and None means no day.
        /// </summary>
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }
}
