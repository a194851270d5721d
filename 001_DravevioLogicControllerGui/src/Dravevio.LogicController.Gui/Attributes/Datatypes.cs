namespace Dravevio.LogicController.Gui.Attributes
{
    /// <summary>
    /// The datatypes that element declarations name by their role.
    /// </summary>
    public static class Datatypes
    {
        /// <summary>
        /// The datatype of an element that is created without one: any, until a link gives it one.
        /// </summary>
        public const Datatype Default = Datatype.Any;

        /// <summary>
        /// The datatype of a trigger.
        /// </summary>
        public const Datatype Trigger = Datatype.OneBit;
    }
}
