namespace Dravevio.LogicController
{
    /// <summary>
    /// Ok is the first member and so 0, the default value. Values are implicit, so inserting a
    /// member shifts the number of every later one.
    /// </summary>
    public enum DatapointTypeFaultReasons
    {
        /// <summary>
        /// Valid
        /// </summary>
        Ok,
        /// <summary>
        /// Com object has assigned multiple group addresses that have different main types
        /// </summary>
        MultipleMainTypesAssignedToComObject,
        /// <summary>
        /// Com object has assigned multiple group addresses that have different main types
        /// </summary>
        DifferentMainTypeAssignedToComObject,
        /// <summary>
        /// Com object has assigned multiple group addresses that have different sub types
        /// </summary>
        MultipleSubTypesAssignedToComObject,
        /// <summary>
        /// Com object has assigned multiple group addresses that have different sub types
        /// </summary>
        DifferentSubTypeAssignedToComObject,
        /// <summary>
        /// Com object has defined only a sub types
        /// </summary>
        SubTypeOnlyAssignedOnComObject,
        /// <summary>
        /// Com object has defined a main and a sub type in property window
        /// </summary>
        MainAndSubtypeAssignedToComObject,
        /// <summary>
        /// Com object has multiple main and sub types
        /// </summary>
        MultipleMainAndSubtypesAssignedToComObject,
        /// <summary>
        /// Com object has assigned multiple group addresses that have different main types
        /// </summary>
        DifferentMainTypesDetecedInChain,
        /// <summary>
        /// Com object has assigned multiple sub types that have different main types
        /// </summary>
        DifferentSubTypesDetecedInChain,
        /// <summary>
        /// Subtypes are assigned that belong to different main types
        /// </summary>
        SubTypesOfDifferentMainTypes
    }

    /// <summary>
    /// NoFault true marks an entry that is informational only rather than an error, so do not judge
    /// severity from Reason alone.
    /// </summary>
    public interface IDatapointTypeFault
    {

        /// <summary>
        /// A message describing the datapoint type fault
        /// </summary>
        string Message { get; }

        /// <summary>
        /// The reason code of the datapoint type fault
        /// </summary>
        DatapointTypeFaultReasons Reason { get; }

        /// <summary>
        /// Indicates whether its a user friendly information only and no error
        /// </summary>
        bool NoFault { get; }
    }
}
