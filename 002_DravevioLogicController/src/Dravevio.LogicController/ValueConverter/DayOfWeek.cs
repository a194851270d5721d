namespace Dravevio.LogicController.ValueConverter
{
   /// <summary>
   /// The day of a KNX time (DPT 10.001): 0 means no day
   /// </summary>
   public enum DayOfWeek : byte
   {
      /// <summary>
      /// All values fit the three day bits of a KNX time byte.
      /// </summary>
      None = 0,
      Monday = 1,
      Tuesday = 2,
      Wednesday = 3,
      Thursday = 4,
      Friday = 5,
      Saturday = 6,
      Sunday = 7
   }
}
