namespace Dravevio.LogicController
{
    /// <summary>
    /// The interface for an identifiable element
    /// </summary>
    public interface IId
    {
        /// <summary>
        /// The id of the element
        /// </summary>
        Circuitry.Id Id { get; set; }
    }
}
