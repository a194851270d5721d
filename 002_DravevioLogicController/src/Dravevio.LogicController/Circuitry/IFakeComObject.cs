namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// A com object that is not related to a knx com object
    /// </summary>
    public interface IFakeComObject : IComObject
    {
        /// <summary>
        /// Indicates whether the com object is faked (should always be true)
        /// </summary>
        bool IsFake { get; }
    }
}
