namespace Dravevio.LogicController
{
    /// <summary>
    /// An object that has a <see cref="Datatype"/>
    /// </summary>
    public interface IWithDatatype
    {
        /// <summary>
        /// The datatype of the object
        /// </summary>
        Datatype DataType { get; }
    }
}
