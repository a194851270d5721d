namespace Dravevio.LogicController
{
    /// <summary>
    /// An object that provides an <see cref="IComputable"/>
    /// </summary>
    public interface IWithComputer
    {
        /// <summary>
        /// Gets the computable of the object
        /// </summary>
        IComputable GetComputer();
    }
}
