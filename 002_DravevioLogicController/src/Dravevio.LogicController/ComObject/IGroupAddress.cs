namespace Dravevio.LogicController
{
    /// <summary>
    /// KNX group address
    /// </summary>
    public interface IGroupAddress
    {
        /// <summary>
        /// Address representation
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Indicates whether this address can send values on the bus
        /// </summary>
        bool IsSending { get; }

        /// <summary>
        /// Descriptive name of the ga object
        /// </summary>
        string Name { get; }
    }
}
