namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Provides methods to take a snapshot. Which means, resetting a <see cref="ICanSnapshots"/> instance to its state at the time the snapshot was taken.
    /// </summary>
    public interface ICanSnapshots
    {
        /// <summary>
        /// Takes a snapshot of the snapshot taker
        /// </summary>
        ISnapshot TakeSnapshot();
    }
}
